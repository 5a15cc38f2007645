/*
 * Defines the rubric classes of the S65.G61 groups, each built from a parent group and an XML
 * element, with the checks that some of them register in their constructors. Two rubrics attach a
 * CCH control whose Validation compares the checked value with a sister rubric of the same group.
 * On failure the control stores an error built by CreateRubriqueErreur and returns false. The
 * S65.G61.05 group overrides EstDansMessageConditionnelBis, so it is kept in a message only when
 * an absence event under the enclosing S30.G01.00 ancestor matches. The other classes add nothing
 * to their base.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S65_G61_00_002 : SxxDonnee
    {
        public S65_G61_00_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // The nested CCH11 is private to this class, so other rubrics in this file reuse the
            // same control name without clashing.
            Controles.Add(new CCH11(this));
        }

        [Serializable]
        class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CCH;

            internal override int Gravite => 1;

            protected override int Indice => 1;

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Only the value 02 is constrained; any other value, empty included, passes
                // without the sister rubric being read.
                if (valeur == "02")
                {
                    string dateFinContrat = rubrique.FindValeurDonneeSoeur_AsString("S65.G61.00.001", message, null, action);
                    // The sister S65.G61.00.001 must hold exactly 03; any other string returned
                    // makes the check fail.
                    if (dateFinContrat != "03")
                    {
                        // The error is written through the ref parameter before false is returned,
                        // so the caller gets both the verdict and the error record.
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }

                return true;
            }
        }
    }

    [Serializable]
    public class S65_G61_00_003_001 : SxxDonnee
    {
        public S65_G61_00_003_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S65_G61_00_003_002 : SxxDonnee
    {
        public S65_G61_00_003_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        [Serializable]
        class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CCH;

            internal override int Gravite => 1;

            protected override int Indice => 1;

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // A value that does not parse as a date gives null, which skips the comparison and
                // returns true.
                DateTime? dateValeur = DADSUDateHelper.StringToNullableDateTime(valeur);

                if (dateValeur.HasValue)
                {
                    RubriqueDonnee rubriqueDateFin;
                    DateTime? dateDebutContrat = rubrique.FindValeurDonneeSoeur_AsDateTime("S65.G61.00.003.001", out rubriqueDateFin, message, null, action);
                    // The comparison is strict: a value of 1 March against a start of 15 March
                    // fails, while equal dates pass. A missing or unparsable start date lets any
                    // value through.
                    if (dateDebutContrat.HasValue && dateValeur.Value < dateDebutContrat.Value)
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
    public class S65_G61_00_004 : SxxDonnee
    {
        public S65_G61_00_004(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S65_G61_00_005 : SxxDonnee
    {
        public S65_G61_00_005(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S65_G61_05 : SxxGroupe
    {
        public S65_G61_05(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// Returns true as soon as one matching event is found. With no S30.G01.00 ancestor, or
        /// with no event holding both 43 and 01, the group is left out of the message.
        /// </summary>
        protected override bool EstDansMessageConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            // L'absence pour maladie (S40.G10.00.005 = '43') avec indemnités à la charge de l'employeur (S40.G10.10.012.001 = '01') doit obligatoirement être déclarée via ce groupe
            RubriqueGroupe salarie = rubrique.FindAncetre("S30.G01.00");
            if (salarie != null)
            {
                List<RubriqueGroupe> listeEvenements = salarie.FindGroupesDescendantsContenantValeurs("S40.G01.00", "S40.G10.10.002.002", new string[] { "061", "062" }, message, rubriquesFiltrees, action);
                foreach (RubriqueGroupe evenement in listeEvenements)
                {
                    string typeAbsence = evenement.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubriquesFiltrees, action);
                    if (typeAbsence == "43")
                    {
                        // The indemnity type is read only after the absence type matches. An event
                        // with 43 but another indemnity type does not end the loop, which moves on
                        // to the next event.
                        string typeIndemnites = evenement.FindValeurDonneeDescendant_AsString("S40.G10.10.012.001", message, rubriquesFiltrees, action);
                        if (typeIndemnites == "01")
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }

    [Serializable]
    public class S65_G61_05_001 : SxxDonnee
    {
        public S65_G61_05_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S65_G61_05_002 : SxxDonnee
    {
        public S65_G61_05_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S65_G61_05_003 : SxxDonnee
    {
        public S65_G61_05_003(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }
}
