/*
 * Makes this field expected and required only when the sibling S65.G43.10.001 is 10, 11 or 15.
 * Both conditional overrides share one private helper, so the answers match. The class registers
 * no controls.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G43_10_005 : SxxDonnee
    {
        public S65_G43_10_005(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }
        /// <summary>
        /// The sibling code is matched as an exact string. "15" gives true, while "20", an empty
        /// string or null give false.
        /// </summary>
        private bool _estDansMessageEtObligatoire(
			RubriqueBase	    rubrique      ,
            MessageDADSU_Cahier	message       ,
            List<RubriqueBase>	rubriquesFiltrees  ,
            SxxBase.Action      action        )
		{
			String codeTypeRupture
				= rubrique.FindValeurDonneeSoeur_AsString("S65.G43.10.001" ,
					message			,
					rubriquesFiltrees	,
					action			);

			return codeTypeRupture == "10"
				|| codeTypeRupture == "11"
                || codeTypeRupture == "15";
		}

		/// <summary>
		/// Delegates to the helper; pourEclatement plays no part in the result.
		/// </summary>
		protected override Boolean EstDansMessageConditionnelBis(
			RubriqueBase	    rubrique      ,
            MessageDADSU_Cahier	message       ,
            List<RubriqueBase>	rubriquesFiltrees  ,
            SxxBase.Action      action        ,
            Boolean pourEclatement)
		{
			return _estDansMessageEtObligatoire(
                rubrique            ,
                message             ,
                rubriquesFiltrees   ,
                action              );
		}

		/// <summary>
		/// Same helper, so obligation always follows presence.
		/// </summary>
		protected override Boolean EstObligatoireConditionnelBis(
			RubriqueBase	    rubrique      ,
            MessageDADSU_Cahier	message       ,
            List<RubriqueBase>	rubriquesFiltrees  ,
            SxxBase.Action      action        ,
            Boolean pourEclatement)
		{
			return _estDansMessageEtObligatoire(
                rubrique            ,
                message             ,
                rubriquesFiltrees   ,
                action              );
		}
    }
}
