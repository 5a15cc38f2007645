using System;
using System.Collections.Generic;
using System.Xml;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    [Serializable]
    public class S54_G05_05 : SxxGroupe
    {
        public S54_G05_05(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }

        /// <summary>
        /// For any other message type, or when there is no S40.G01.00 ancestor, this rule does not
        /// make the group mandatory and false is returned.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
            {
                RubriqueGroupe salarie = rubrique.FindAncetre("S40.G01.00");
                if (salarie != null)
                {
                    // Si le cas particulier (S40.G20.00.018.004) vaut 157 (temps partiel thérapeutique)
                    string casParticulier = salarie.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubriquesFiltrees, action);
                    // The match is on the exact string: a code of 157 makes the group mandatory,
                    // while an empty or absent code does not.
                    if (casParticulier == "157")
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    [Serializable]
    public class S54_G05_05_001 : SxxDonnee
    {
        public S54_G05_05_001(SxxGroupe parent, XmlElement element)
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
                // An empty value always passes, so this control limits only when the rubric may be
                // filled, not when it must be; the group rule above covers the mandatory side.
                if (!String.IsNullOrEmpty(valeur))
                {
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        RubriqueGroupe salarie = rubrique.FindAncetre("S40.G01.00");
                        // Without an employee ancestor the value is accepted, as it is in message
                        // types other than Complete and TDS.
                        if (salarie != null)
                        {
                            // Si le cas particulier (S40.G20.00.018.004) vaut 157 (temps partiel thérapeutique)
                            // Rappel : en Complète il peut être ='' s'il est facultatif
                            string casParticulier = salarie.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubrique, action);
                            // Example: a filled value with code 157 passes, while the same value
                            // with code 120 or an empty code fails.
                            if (casParticulier != "157")
                            {
                                rubriqueErreur = CreateRubriqueErreur(rubrique);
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
    public class S43_G05_05_001_001 : SxxDonnee
    {
        public S43_G05_05_001_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // Each control checks one constrained value, 01 or 02, and any other value passes
            // both.
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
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
                // Rappel : $00 sort '01' si au moins une nature d'heure est ouverte
                if (valeur == "01")
                {
                    RubriqueGroupe salarie = rubrique.FindAncetre("S40.G01.00");
                    if (salarie != null)
                    {
                        // Si le cas particulier (S40.G20.00.018.004) n'est pas à 120 pour temps partiel
                        string casParticulier = salarie.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubrique, action);
                        // The value 01 requires the code to be exactly 120; any other code, empty
                        // included, fails. A missing employee ancestor lets the value through.
                        if (casParticulier != "120")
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
        class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            { }

            internal override ControleGenerique TypeControle => ControleGenerique.CCH;

            internal override int Gravite => 1;

            protected override int Indice => 2;

            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Rappel : $00 sort '02' si aucune nature d'heure est ouverte
                if (valeur == "02")
                {
                    RubriqueGroupe salarie = rubrique.FindAncetre("S40.G01.00");
                    if (salarie != null)
                    {
                        // Si le cas particulier (S40.G20.00.018.004) n'est pas à 121 pour temps partiel
                        string casParticulier = salarie.FindValeurDonneeDescendant_AsString("S40.G20.00.018.004", message, rubrique, action);
                        // Mirrors CCH11 for the value 02, which requires code 121. For example, 02
                        // with code 120 fails.
                        if (casParticulier != "121")
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }

                return true;
            }
        }
    }

    [Serializable]
    public class S43_G05_05_001_002 : SxxDonnee
    {
        public S43_G05_05_001_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }

    [Serializable]
    public class S43_G05_05_017 : SxxDonnee
    {
        public S43_G05_05_017(SxxGroupe parent, XmlElement element)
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
                if (!String.IsNullOrEmpty(valeur))
                {
                    // Le cas particulier ne peut être alimenté que si les heures rémunérées sont renseignées ($00 sort '01' si au moins une nature d'heure est ouverte)
                    string saisieHeures = rubrique.FindValeurDonneeSoeur_AsString("S43.G05.05.001.001", message, null, action);
                    // The sister is read within the same group. If it holds 02 or is empty, a
                    // filled special case is rejected, while an empty value in this rubric is
                    // never checked.
                    if (saisieHeures != "01")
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
    public class S43_G05_05_018 : SxxDonnee
    {
        public S43_G05_05_018(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        { }
    }
}
