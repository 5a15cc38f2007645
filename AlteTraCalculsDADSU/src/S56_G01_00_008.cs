using System;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using System.Xml;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary> Rubrique S56.G01.00.008, conditionnée par la valeur de S56.G01.00.007 </summary>
    [Serializable]
    public class S56_G01_00_008 : SxxDonnee
    {
        #region Constructeurs

        /// <summary> Constructeur de la rubrique</summary>
        /// <param name="parent">le groupe parent de la rubrique</param>
        /// <param name="element">XmlElement : noeud XML contenant la définition de l'objet (SxxDonnee) à créer.</param>
        public S56_G01_00_008(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #endregion

        #region Classe de controle CCH 11
        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            /// <summary>gravité 1</summary>
            internal override int Gravite
            {
                get { return 1; }
            }

            /// <summary>indice 1</summary>
            protected override int Indice
            {
                get { return 1; }
            }

            /// <summary> Le controle effectue le test suivant : la rubrique est obligatoire si S56.G01.00.007 vaut 01 ou 02, interdite sinon</summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                string valeurS56G0100007 = rubrique.FindValeurDonneeSoeur_AsString("S56.G01.00.007", message, null, action);
                // Any other value of S56.G01.00.007, including empty, forbids this field.
                if (valeurS56G0100007 == "01" || valeurS56G0100007 == "02")
                {
                    if (String.IsNullOrEmpty(valeur))
                    {
                        // 01 or 02 in S56.G01.00.007 makes this field mandatory.
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                        return false;
                    }
                }
                else if (!String.IsNullOrEmpty(valeur))
                {
                    rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
                    return false;
                }
                return true;
            }
        }
        #endregion
    }
}
