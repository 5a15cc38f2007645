using System;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Code APE du dossier de paie
    ///
    /// Réf. : paragraphe 3.9.8.1.1 de la norme DADS-U V01R05.
    ///
    /// Bloc permettant d'identifier le code APE de l'établissement regroupant les salariés dont la
    /// rémunération a y été calculée. Cette adresse peut être différente de celle de l'entité chargée
    /// des sarlaires.
    ///
    /// Exemple : 3020Z
    ///
    /// Longueur maxiamle : 5
    /// Type de contrôle : Alphanumérique trié, justifié à gauche.
    /// </summary>
    [Serializable]
    public class S40_G40_00_066_001 : SxxDonnee
    {
        /// <summary>
        /// Registers the CCH.11 check at construction, so every instance of this field is compared
        /// with the company's activity code.
        /// </summary>
        public S40_G40_00_066_001(SxxGroupe parent, System.Xml.XmlElement element)
            : base(parent, element) {
            Controles.Add(new CCH11(this));
        }

        /// <summary>
        /// Contrôle de cohérence du code APE de l'établissement calculant le bulletin de paie
        ///
        /// Règle CCH.11 : le code APE du salarié doit être différent du code APE de l'entreprise
        /// </summary>
        [Serializable()]
        class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }

            /// <summary>
            /// Classed as a consistency check (CCH) rather than a format check.
            /// </summary>
            internal override ControleGenerique TypeControle {
                get { return ControleGenerique.CCH; }
            }

            /// <summary>
            /// Severity 1 is the level reported with the error that this check raises.
            /// </summary>
            internal override int Gravite {
                get { return 1; }
            }

            /// <summary>
            /// Index 1 identifies this rule among the checks attached to the field.
            /// </summary>
            protected override int Indice {
                get { return 1; }
            }

            /// <summary>
            /// Returns false and fills rubriqueErreur only when both codes parse as decimals and
            /// are equal. Every other case passes.
            /// </summary>
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement) {

                decimal valeurAPE;
                // A value that is not numeric, such as "3020Z", fails to parse, so the comparison
                // is skipped and the field is accepted.
                if (decimal.TryParse(valeur, out valeurAPE)) {
                    decimal? valeurAPEEntreprise =
                        rubrique.FindValeurDonneeSoeur_AsDecimal("S40.G40.00.063.001", message, null, action);
                    // The comparison is numeric, so "03020" and "3020" are treated as equal.
                    if (valeurAPEEntreprise != null && valeurAPEEntreprise.Value == valeurAPE) {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                // Validation 0K, le code APE sur 5 positions est différent du code APE de l'entreprise
                return true;
            }

        }

    }

}
