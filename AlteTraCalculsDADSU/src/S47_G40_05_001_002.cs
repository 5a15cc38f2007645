namespace AlteTra.CalculsDADSU.Cahier
{
    using Donnees;
    using Main;
    using System;
    using System.Xml;

    /// <summary>
    /// </summary>
    [Serializable()]
    public class S47_G40_05_001_002 : SxxDonnee
    {
        /// <summary>
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="element"></param>
        public S47_G40_05_001_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Contrôle CCH11
            this.Controles.Add(new CCH11(this));
        }

        #region Controles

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
                DateTime? valeurDate = Cahier.DADSUDateHelper.StringToNullableDateTime(valeur);
                // An empty or unparseable date passes, since only the ordering of two dates is
                // checked.
                if (valeurDate.HasValue)
                {
                    // On récupère l'élément rubrique S47.G40.05.001.001 (date de début de période)
                    // qui se trouve dans le même groupe parent.
                    DateTime? valeurDateFinPreavis = rubrique.FindValeurDonneeSoeur_AsDateTime("S47.G40.05.001.001", message, null, action);

                    // An end equal to the start fails: start 10/06 and end 10/06 is rejected, end
                    // 11/06 passes. A missing start lets every end date through.
                    if (valeurDateFinPreavis.HasValue && valeurDate <= valeurDateFinPreavis)
                    {
                        // The error is attached to this end-date rubric, not to the start date.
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
