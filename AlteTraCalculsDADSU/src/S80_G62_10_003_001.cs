using System;
using System.Collections.Generic;
using System.Xml;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S80_G62_10_003_001 : SxxDonnee
    {
        public S80_G62_10_003_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            string refExclusion = rubrique.FindValeurDonneeSoeur_AsString("S80.G62.10.001", message, rubriquesFiltrees, action);
            //Si l'agent possède un compte bancaire
            return (refExclusion != "02");
        }

        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // With an empty or missing sister code the item is present, because the code is not
            // "02", and optional, because it is not "01".
            string refExclusion = rubrique.FindValeurDonneeSoeur_AsString("S80.G62.10.001", message, rubriquesFiltrees, action);
            //Si l'agent possède un compte bancaire
            return (refExclusion == "01");
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            #region Obtient le numéro du contrôle de rubrique.

            protected override int Indice
            {
                get
                {
                    return 1;
                }
            }
            #endregion

            #region Valider.

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Looks up the sister without the filtered list, passing null where the
                // conditional overrides pass rubriquesFiltrees.
                string refExclusion = rubrique.FindValeurDonneeSoeur_AsString("S80.G62.10.001", message, null, action);
                // Code "01" requires a value; any non-empty value passes without further checks.
                if (refExclusion == "01") // une valeur est saisie
                {
                    if (String.IsNullOrEmpty(valeur)) // valeur par défaut
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                else if (refExclusion == "02") // Déclaration d’assimilation au dispensé de paiement par virement pour raison de pluriactivité (cas particulier)
                {
                    if (!String.IsNullOrEmpty(valeur)) // valeur saisie
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                    else
                    {
                        string numeroActivite = rubrique.FindValeurDonneeSoeur_AsString("S80.G62.10.002.001", message, null, action);
                        if (!String.IsNullOrEmpty(numeroActivite))
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                // Any other code, including an empty or missing one, accepts the value whether
                // filled or not.
                return true;
            }

            #endregion
        }
    }
}
