/*
 * Makes this group required only when its S30.G01.00 ancestor has a descendant S47.G05.05 group,
 * as reported by ExistsGroupeDescendant with the filtered list passed through.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G47_00 : SxxGroupe
    {
        public S65_G47_00(SxxGroupe parent, System.Xml.XmlElement element)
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
			RubriqueGroupe rubriqueDsnP20 =
                rubrique.FindAncetre("S30.G01.00");
			if (rubriqueDsnP20 != null)
			{
               return
                    rubriqueDsnP20.ExistsGroupeDescendant("S47.G05.05",
                    message,
                    rubriquesFiltrees,
                    action
                    );
			}
			// With no S30.G01.00 ancestor the group is never required.
			return false;
		}
    }
}
