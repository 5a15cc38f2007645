using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G10_10_024 : SxxDonnee
    {
        /// <summary>
        /// Registers the four controls in the inherited Controles collection, handing each this
        /// item as its rubrique; Indice follows the last digit of each control's name.
        /// </summary>
        public S40_G10_10_024(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
            Controles.Add(new CCH13(this));
            Controles.Add(new CCH14(this));
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            /// <summary>
            /// Empty values and any value from 101 to 108 pass. Any other value fails only when the
            /// sibling code is "21" and the sibling status is none of 401, 403, 404 or 405.
            /// Example: "110" with code "21" and status "402" fails; with status "401" it passes
            /// here and is judged by CCH12 instead.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    if (valeur != "101" && valeur != "102" && valeur != "103" && valeur != "104" && valeur != "105"
                        && valeur != "106" && valeur != "107" && valeur != "108")
                    {
                        string code = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                        string statut = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.002", message, null, action);

                        // A status that comes back null or empty also differs from all four, so
                        // with code "21" it lands on the failing side.
                        if (code == "21" && statut != "401" && statut != "403" && statut != "404" && statut != "405")
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            /// <summary>
            /// Covers the other status branch. With code "21" and a status among the four, only
            /// 101, 102, 104, 105, 109 and 110 are accepted. Example: "103" with status "403"
            /// fails.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    if (valeur != "101" && valeur != "102" && valeur != "104" && valeur != "105" && valeur != "109" && valeur != "110")
                    {
                        string code = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                        string statut = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.002", message, null, action);

                        if (code == "21" && (statut == "401" || statut == "403" || statut == "404" || statut == "405"))
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        [Serializable]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 3; } }
            /// <summary>
            /// Status is not read here. With code "22" or "23", values "103", "109", "110" and
            /// anything outside 101–108 fail; any other code passes.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur))
                {
                    if (valeur != "101" && valeur != "102" && valeur != "104" && valeur != "105" && valeur != "106"
                        && valeur != "107" && valeur != "108")
                    {
                        string code = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);

                        if (code == "22" || code == "23")
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        [Serializable]
        private class CCH14 : SxxControleDonnee
        {
            internal CCH14(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 4; } }
            /// <summary>
            /// Only the empty case is checked. The value becomes mandatory when an S40.G01.00
            /// ancestor exists and its descendant S40.G10.00.005 reads "40"; a missing ancestor
            /// passes. The error uses the mandatory-value code instead of the default one.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe groupe = rubrique.FindAncetre("S40.G01.00");
                    if (groupe != null)
                    {
                        string type = groupe.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubrique, action);
                        if (type == "40")
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire,
                                DADSUMessages.ValeurObligatoire);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }
}
