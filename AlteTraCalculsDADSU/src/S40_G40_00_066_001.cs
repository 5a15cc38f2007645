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
            /// Returns false and fills rubriqueErreur only when the code equals the company's code.
            /// Every other case passes.
            /// </summary>
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement) {

                // A code such as "3020Z" ends with a letter, so the codes are compared as text.
                if (!string.IsNullOrEmpty(valeur)) {
                    string valeurAPEEntreprise =
                        rubrique.FindValeurDonneeSoeur_AsString("S40.G40.00.063.001", message, null, action);
                    if (valeur == valeurAPEEntreprise) {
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
