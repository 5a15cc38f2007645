/*
 * Makes this field both expected and required only when the sibling S65.G43.10.001 holds one of
 * the codes 10, 11, 20, 30 or 60. Both conditional overrides delegate to the same private helper,
 * so presence and obligation always agree. One CCH12 control, of gravity 1 and Indice 2, covers
 * the "10" case. It rejects a zero value, and any value when the sibling S65.G43.10.006 is "03".
 */
using System;
using System.Collections.Generic;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G43_10_003_001 : SxxDonnee
    {
        public S65_G43_10_003_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH12(this));
        }

        /// <summary>
        /// Reads the sibling type code, passing the filtered list through, and compares it by exact
        /// string match. For example "20" gives true, while "15", an empty string or null give
        /// false.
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
		/// pourEclatement is not forwarded, so the answer depends only on the sibling type code.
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
		/// Uses the same helper as the presence check, so a field expected in the message is also
		/// required.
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

        #region Controles
        #region CCH
        #region CCH12
        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(
                SxxDonnee rubrique
                )
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }

            protected override bool Validation(
                String valeur,
                ref RubriqueErreur rubriqueErreur,
                RubriqueBase rubrique,
                MessageDADSU_Cahier message,
                SxxBase.Action action,
                Boolean pourEclatement)
            {
                // S65.G43.10.001
                // Code type de rupture
                // type 10
                String codeTypeRupture
                    = rubrique.FindValeurDonneeSoeur_AsString("S65.G43.10.001",
                    message,
                    null,
                    action);

                // Any type code other than "10" passes without looking at the value.
                if (codeTypeRupture == "10")
                {
                    String baseDontValeurSubstituee // S65.G43.10.006
                        = rubrique.FindValeurDonneeSoeur_AsString("S65.G43.10.006" ,
                        message ,
                        null ,
                        action);

                    // A null conversion result is not equal to 0, so a null value fails here only
                    // when S65.G43.10.006 is "03".
                    Decimal? valeurDecimale = DADSUDecimalHelper.StringToNullableDecimal(valeur);

                    // Either condition alone fails. "0" fails, and "500" with S65.G43.10.006 at
                    // "03" fails; "500" with any other code passes.
                    if (valeurDecimale == 0
                        || baseDontValeurSubstituee == "03")
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion CCH12
        #endregion CCH
        #endregion Controles
    }
}
