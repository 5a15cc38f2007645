/*
 * Makes this field expected and required only when the sibling S65.G43.10.001 is 10 or 11. Both
 * conditional overrides call one private helper so they return the same answer. No controls are
 * registered.
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G43_10_006 : SxxDonnee
    {
        public S65_G43_10_006(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// Exact string match against "10" and "11"; "15", "20", an empty string or null all give
        /// false.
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
				|| codeTypeRupture == "11";
		}

		/// <summary>
		/// Delegates to the helper; pourEclatement is not used in the answer.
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
		/// Same helper, so the field is required whenever it is expected.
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
