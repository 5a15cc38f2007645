/*
 * Makes this field required when, under the S30.G01.00 ancestor, some S40.G01.00 group has an
 * S40.G28.20.001 value drawn from a fixed set of five codes. No controls are registered.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G47_00_002_003: SxxDonnee
    {
        public S65_G47_00_002_003(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }

		protected override Boolean EstObligatoireConditionnelBis(
			RubriqueBase	    rubrique      ,
            MessageDADSU_Cahier	message       ,
            List<RubriqueBase>	rubriquesFiltrees  ,
            SxxBase.Action      action        ,
            Boolean pourEclatement)
		{
            // S40.G28.20.001 dans le message P20, pour l'un des groupes S40
            RubriqueGroupe rubriqueDsnP20 =
                rubrique.FindAncetre("S30.G01.00");
            if (rubriqueDsnP20 != null)
            {
                // ExistsGroupeDescendantContenantValeurs receives the codes 303, 304, 306, 307 and
                // 308 together with the filtered list, and its result is returned directly.
                return
                rubriqueDsnP20.ExistsGroupeDescendantContenantValeurs(
                    "S40.G01.00",
                    "S40.G28.20.001",
                    new String[] { "303", "304", "306", "307", "308" },
                    message,
                    rubriquesFiltrees,
                    action
                    );
            }
			// Without an S30.G01.00 ancestor the field is not required.
			return false;
		}
    }
}
