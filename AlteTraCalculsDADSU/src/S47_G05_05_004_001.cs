namespace AlteTra.CalculsDADSU.Cahier
{
    using Donnees;
    using Main;
    using System;
    using System.Xml;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S47_G05_05_004_001 : SxxDonnee
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S47_G05_05_004_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Controle CCH11
            this.Controles.Add(new CCH11(this));
        }

        #region Controles

        /// <summary>
        /// Private to this rubric; the constructor registers one instance in Controles.
        /// </summary>
        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="rubrique"></param>
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #region SxxControle Members

            /// <summary>
            /// 
            /// </summary>
            internal override ControleGenerique TypeControle
            {
                get
                {
                    return ControleGenerique.CCH;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            internal override Int32 Gravite
            {
                get
                {
                    return 1;
                }
            }

            #endregion

            #region SxxControleDonnee Members

            /// <summary>
            /// 
            /// </summary>
            protected override Int32 Indice
            {
                get
                {
                    return 1;
                }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="valeur"></param>
            /// <param name="rubriqueErreur"></param>
            /// <param name="rubrique">
            /// Rubrique sur laquelle s'exécute le contrôle.
            /// </param>
            /// <param name="message"></param>
            /// <param name="action"></param>
            /// <param name="pourEclatement"></param>
            /// <returns></returns>
            protected override Boolean Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, Boolean pourEclatement)
            {
                Decimal valeurDecimal;
                // A value that Decimal.TryParse cannot read under the current culture passes
                // without error, because the method falls through to true.
                if (Decimal.TryParse(valeur, out valeurDecimal))
                {
                    //On récupère l'élément rubrique S47.G05.05.001.001 qui se trouve dans le même groupe parent.
                    Decimal? valeurAssietteBase = rubrique.FindValeurDonneeSoeur_AsDecimal("S47.G05.05.001.001", message, null, action);

                    // If the sibling is absent or not numeric, the test is skipped. Example: with
                    // a sibling of 1200, a value of 1500 or 1200 fails and 1000 passes.
                    if (valeurAssietteBase.HasValue && valeurDecimal >= valeurAssietteBase && valeurAssietteBase.HasValue)
                    {
                        // The error is built for the checked rubric, not the sibling, before false
                        // is returned.
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
            #endregion
        }
        #endregion
    }
}
