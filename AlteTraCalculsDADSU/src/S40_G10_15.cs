/*
 * Defines the group class S40_G10_15 and its data items, with checks on four of the items. The
 * group overrides the conditional-presence test only to call the base version, passing every
 * argument through unchanged, so it adds no rule of its own. Item 002.003 is restricted and made
 * mandatory by values found under the enclosing S40.G01.00 group. Items 004.001 and 004.002 are
 * range-checked between 100 and 2500. Item 005.002 must be filled exactly when its sibling 005.001
 * is filled, and the remaining items carry no controls.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G10_15 : SxxGroupe
    {
        public S40_G10_15(SxxGroupe parent, XmlElement element) : base(parent, element) { }
        protected override bool EstDansMessageConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message,
            List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            return base.EstDansMessageConditionnel(rubrique, message, rubriquesFiltrees, action);
        }
    }
    [Serializable]
    public class S40_G10_15_002_003 : SxxDonnee
    {
        public S40_G10_15_002_003(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CCH12(this));
            Controles.Add(new CCH13(this));
        }

        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur) && valeur != "01" && valeur != "02")
                {
                    RubriqueGroupe groupe = rubrique.FindAncetre("S40.G01.00");
                    if (groupe != null)
                    {
                        string nature = groupe.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
                        if (nature == "21")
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
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    RubriqueGroupe groupe = rubrique.FindAncetre("S40.G01.00");
                    if (groupe != null)
                    {
                        string statut = groupe.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubrique, action);
                        if (statut != "401" && statut != "403" && statut != "404" && statut != "405")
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

    [Serializable]
    public class S40_G10_15_002_004 : SxxDonnee
    {
        public S40_G10_15_002_004(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }

    [Serializable]
    public class S40_G10_15_002_005 : SxxDonnee
    {
        public S40_G10_15_002_005(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }

    [Serializable]
    public class S40_G10_15_004_001 : SxxDonnee
    {
        public S40_G10_15_004_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CSL11(this));
        }

        [Serializable]
        private class CSL11 : SxxControleDonnee
        {
            internal CSL11(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            /// <summary>
            /// Values that int.TryParse rejects pass without error; these include empty text,
            /// non-numeric text and numbers beyond the int range. Parsed values must lie between
            /// 100 and 2500 inclusive. Example: "99" and "2501" fail, while "100" and "2500" pass.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                int montant;
                if (int.TryParse(valeur, out montant))
                {
                    if (montant < 100 || montant > 2500)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
    }

    [Serializable]
    public class S40_G10_15_004_002 : SxxDonnee
    {
        public S40_G10_15_004_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CSL11(this));
        }

        [Serializable]
        private class CSL11 : SxxControleDonnee
        {
            internal CSL11(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            /// <summary>
            /// Same bounds as S40_G10_15_004_001, repeated in a nested class of its own so that
            /// each item has its own control instance.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                int montant;
                if (int.TryParse(valeur, out montant))
                {
                    if (montant < 100 || montant > 2500)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
    }

    [Serializable]
    public class S40_G10_15_005_001 : SxxDonnee
    {
        public S40_G10_15_005_001(SxxGroupe parent, XmlElement element) : base(parent, element) { }
    }

    [Serializable]
    public class S40_G10_15_005_002 : SxxDonnee
    {
        public S40_G10_15_005_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        [Serializable]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique) { }
            internal override ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            /// <summary>
            /// Compares the emptiness of this value with that of sibling 005.001, so both empty or
            /// both filled pass. Note that valeurRenseignee is true when the value is empty.
            /// Example: an empty value with a filled sibling gives the mandatory-value error; a
            /// filled value with an empty sibling gives the not-allowed error.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                bool valeurRenseignee = string.IsNullOrEmpty(valeur);
                string complement = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.15.005.001", message, null, action);

                // Using != on two booleans acts as an exclusive or, so it is true only when
                // exactly one of the two values is empty.
                if (string.IsNullOrEmpty(complement) != valeurRenseignee)
                {
                    if (valeurRenseignee)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire,
                            DADSUMessages.ValeurObligatoire);
                    }
                    else
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee,
                            DADSUMessages.RubriqueNonAutorisee);
                    }
                    return false;
                }
                return true;
            }
        }
    }
}
