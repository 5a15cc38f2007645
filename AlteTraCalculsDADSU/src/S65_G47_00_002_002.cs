using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G47_00_002_002 : SxxDonnee
    {
        public S65_G47_00_002_002(SxxGroupe parent, System.Xml.XmlElement element)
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
            // C'est obligatoire dès que l'on a renseigné la remise payée
            String remisePayee =
                rubrique.FindValeurDonneeSoeur_AsString("S65.G47.00.001.002",
                    message ,
                    rubriquesFiltrees,
                    action);

            // A null or empty sibling value leaves the field optional.
            return !String.IsNullOrEmpty(remisePayee);
		}
    }
}
