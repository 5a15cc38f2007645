/*
 * Makes this field expected in the message and required only when the sibling S65.G43.10.001 holds
 * 10, 11, 20, 30 or 60. Both conditional overrides call one private helper so the two answers stay
 * identical. No controls are registered.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G43_10_003_002 : SxxDonnee
    {
        public S65_G43_10_003_002(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// Exact string match on the sibling type code, read with the filtered list. "30" gives
        /// true, while "15", an empty string or null give false.
        /// </summary>
        private bool _estDansMessageEtObligatoire(
            RubriqueBase	    rubrique,
            MessageDADSU_Cahier	message,
            List<RubriqueBase> rubriquesFiltrees,
            SxxBase.Action      action)
        {
            String codeTypeRupture
                = rubrique.FindValeurDonneeSoeur_AsString("S65.G43.10.001"	 ,
                    message	        ,
                    rubriquesFiltrees	,
                    action			);

            return codeTypeRupture == "10"
                    || codeTypeRupture == "11"
                    || codeTypeRupture == "20"
                    || codeTypeRupture == "30"
                    || codeTypeRupture == "60";
        }

		/// <summary>
		/// Returns the helper's answer; pourEclatement is not passed on.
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
		/// Same helper, so the field is required exactly when it is expected.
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
