using System;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S40_G10_10_025_001 : SxxDonnee
    {
        /// <summary>
        /// Each class here registers exactly one control, always named CCH11 with Indice 1. The
        /// name can repeat because every nested class is private to its own item.
        /// </summary>
        public S40_G10_10_025_001(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Traced: an empty value with nature "21" and 024 sibling "101" fails with the
            /// mandatory-value error. The same case with 024 sibling "102" passes here, because
            /// that code belongs to S40_G10_10_025_002.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // A filled value returns true at once; its content is not examined by this
                // control.
                if (string.IsNullOrEmpty(valeur))
                {
                    // The 024 sibling is read only once nature is "21". For any other nature,
                    // including a null result, the second lookup is skipped and the value passes.
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "101")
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
    public class S40_G10_10_025_002 : SxxDonnee
    {
        /// <summary>
        /// Only CCH11 is registered, so this item has no check beyond its conditional requirement.
        /// </summary>
        public S40_G10_10_025_002(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Code "102" is in the accepted lists of both CCH11 and CCH12 of S40_G10_10_024. With
            /// nature "21" it therefore clears those checks whatever the status, and this item is
            /// then required.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "102")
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
    public class S40_G10_10_025_003 : SxxDonnee
    {
        public S40_G10_10_025_003(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "103")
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
    public class S40_G10_10_025_005 : SxxDonnee
    {
        public S40_G10_10_025_005(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Matches use exact string equality, so a code written as "0105" or with surrounding
            /// spaces does not make this item mandatory.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "105")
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
    public class S40_G10_10_025_006 : SxxDonnee
    {
        public S40_G10_10_025_006(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Example: nature "22" with 024 sibling "106" passes even when the value is empty.
            /// S40_G10_10_024 CCH13 accepts "106" for natures "22" and "23", but this item is
            /// required only under nature "21".
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "106")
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
    public class S40_G10_10_025_007 : SxxDonnee
    {
        public S40_G10_10_025_007(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Nature is not read at all here. The 024 sibling is checked first, and only for "107"
            /// is the enclosing S40.G01.00 group looked up; the value is then required when that
            /// group's descendant S40.G10.00.005 is "40". Example: empty value, "107" and type "40"
            /// fails under any nature; empty value, "107" and no ancestor passes.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                    if (cotisation == "107")
                    {
                        // This is the same ancestor-and-type test that S40_G10_10_024 CCH14 uses
                        // to make the 024 item itself mandatory. With type "40", both items end up
                        // required once 024 holds "107".
                        RubriqueGroupe groupe = rubrique.FindAncetre("S40.G01.00");
                        if (groupe != null)
                        {
                            // The rubrique itself is passed to this descendant search, whereas the
                            // sibling lookups in this file pass null.
                            string type = groupe.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubrique, action);
                            if (type == "40")
                            {
                                rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire,
                                    DADSUMessages.ValeurObligatoire);
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
    }

    [Serializable]
    public class S40_G10_10_025_008 : SxxDonnee
    {
        public S40_G10_10_025_008(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Code "108" is accepted by CCH11 and CCH13 of S40_G10_10_024 but is absent from the
            /// list of CCH12. With nature "21" it can therefore only stand with a status outside
            /// 401, 403, 404 and 405; the requirement here ignores status.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "108")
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
    public class S40_G10_10_025_009 : SxxDonnee
    {
        public S40_G10_10_025_009(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Code "109" is the reverse case. With nature "21", S40_G10_10_024 CCH11 rejects it
            /// unless the status is 401, 403, 404 or 405, while CCH12 accepts it. This item's
            /// requirement holds regardless of status.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    // With natures such as "22" or "23", this item stays optional even with "109",
                    // a value that S40_G10_10_024 CCH13 already rejects for those natures.
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "109")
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
    public class S40_G10_10_025_010 : SxxDonnee
    {
        public S40_G10_10_025_010(SxxGroupe parent, XmlElement element) : base(parent, element)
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
            /// Same shape as S40_G10_10_025_009, using code "110", which the controls of
            /// S40_G10_10_024 accept and reject in exactly the same cases as "109".
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique,
                MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (string.IsNullOrEmpty(valeur))
                {
                    string nature = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.002.001", message, null, action);
                    if (nature == "21")
                    {
                        string cotisation = rubrique.FindValeurDonneeSoeur_AsString("S40.G10.10.024", message, null, action);
                        if (cotisation == "110")
                        {
                            // Returning false right after setting rubriqueErreur signals the
                            // failure. Every other path returns true and leaves rubriqueErreur as
                            // it was.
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
