/*
 * Attaches cross-field consistency checks to individual S40 data items (SxxDonnee subclasses) and
 * defines one conditional group, S40.G15.20 (SxxGroupe). Each item's constructor adds private
 * SxxControleDonnee instances to its Controles list. Each control reports a type, a severity and
 * an index. Its Validation override receives the item's raw string value together with the message
 * and action context, and either returns true or sets rubriqueErreur through CreateRubriqueErreur
 * and returns false. Rules read other values either from a sibling item or from descendants of the
 * enclosing S40.G01.00 ancestor, and every rule that looks for that ancestor passes when it is not
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Fiches;

namespace AlteTra.CalculsDADSU.Cahier
{
    // La classe S40_G15_05_025_003 fait partie du groupe S40_G15_05_025
    [Serializable()]
    public class S40_G15_05_025_003 : SxxDonnee
    {
        /// <summary>
        /// Registers a single control, C.CH.11, which ties a zero amount in this item to the
        /// calculation-type code held in sibling S40.G15.05.025.001.
        /// </summary>
        public S40_G15_05_025_003(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
        }
        // Contrôle référentiel C.CH.11 appliqué à la donnée S40.G15.05.025.003
        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique)
            {
            }
            /// <summary>
            /// Category CCH; the index returned below matches the last digit of the class name, as
            /// it does for every control in this file.
            /// </summary>
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            /// <summary>
            /// Severity 1, the same value every control in this file returns.
            /// </summary>
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            /// <summary>
            /// Receives this item's raw text and returns true to accept it, or false after filling
            /// rubriqueErreur.
            /// </summary>
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // When the helper yields null, the control passes without reading the sibling.
                Decimal? salaireAssureSoumisCotisationVieillessePlafonnee = DADSUDecimalHelper.StringToNullableDecimal(valeur);
                if (salaireAssureSoumisCotisationVieillessePlafonnee != null)
                {
                    Decimal? salaireAssureSoumisCotisationVieillesseDeplafonn_e;
                    salaireAssureSoumisCotisationVieillesseDeplafonn_e = salaireAssureSoumisCotisationVieillessePlafonnee;
                    // Only an amount equal to zero continues; decimal equality ignores scale, so a
                    // parsed 0.00 also counts as zero.
                    if (salaireAssureSoumisCotisationVieillesseDeplafonn_e == 0 && salaireAssureSoumisCotisationVieillesseDeplafonn_e != null)
                    {
                        //
                        // Si S40.G15.05.025.003 égale 0 et que S40.G15.05.025.001 < 22, alors erreur
                        //
                        String codeTypeCalcul = rubrique.FindValeurDonneeSoeur_AsString("S40.G15.05.025.001", message, null, action);
                        // String.Compare is a culture-sensitive text comparison, not a numeric
                        // one: with two-digit codes, "01" through "21" sort at or below "21" and
                        // raise the error, while "22" and above pass; an empty or missing code
                        // also passes.
                        if (!String.IsNullOrEmpty(codeTypeCalcul) && String.Compare(codeTypeCalcul, "21") <= 0)
                        {
                            // The inherited CreateRubriqueErreur builds the error for this item;
                            // it goes back through the ref parameter while false signals the
                            // failure.
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }

    }

    // La classe S40_G15_10_013_001 fait partie du groupe S40_G15_10_013
    [Serializable()]
    public class S40_G15_10_013_001 : SxxDonnee
    {
        /// <summary>
        /// Registers two controls whose value sets do not overlap: C.CH.11 covers codes outside 23,
        /// 25, 27, 29, 31, 33 and 50, and C.CH.12 covers the odd codes 23 to 33, so code 50 is
        /// checked by neither.
        /// </summary>
        public S40_G15_10_013_001(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
        }
        // Contrôle référentiel C.CH.11 appliqué à la donnée S40.G15.10.013.001
        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // An empty value skips the check; any other code outside the listed set goes on,
                // e.g. "10" continues while "27" or "50" returns true at once.
                if (!String.IsNullOrEmpty(valeur) && valeur != "23" && valeur != "25" && valeur != "27" && valeur != "29" && valeur != "31" && valeur != "33" && valeur != "50")
                {
                    // Si S40.G15.10.013.001 ne correspond pas à une valeur de code paiement acompte, 
                    // que S40.G10.00.008.001 égale 02 et que S43.G05.05.001.001 égale 01 alors erreur
                    RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                    // Without an S40.G01.00 ancestor there is nothing to compare against and the
                    // control passes.
                    if (rubriqueG01 != null)
                    {
                        String codeFractionnement = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.00.008.001", message, rubrique, action);
                        // The second lookup runs only when the first yields exactly "02"; because
                        // this is string equality, "2" or a null result leaves the control
                        // passing.
                        if (codeFractionnement == "02")
                        {
                            String codeTypeFermetureSiteEffectifSalaire = rubriqueG01.FindValeurDonneeDescendant_AsString("S43.G05.05.001.001", message, rubrique, action);
                            // Both conditions must hold together; e.g. code 10 with "02" and "01"
                            // fails, code 10 with "02" and "02" passes.
                            if (codeTypeFermetureSiteEffectifSalaire == "01")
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

        // Contrôle référentiel C.CH.12 appliqué à la donnée S40.G15.10.013.001
        [Serializable()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // The test holds only for the six odd codes 23 through 33; 50, an empty value and
                // every other code return true.
                if (!String.IsNullOrEmpty(valeur) && (valeur == "23" || valeur == "25" || valeur == "27" || valeur == "29" || valeur == "31" || valeur == "33"))
                {
                    // Si S40.G15.10.013.001 égale 23, 25, 27, 29, 31 ou 33, et que S40.G10.10.002.001 égale 21 alors erreur
                    RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                    if (rubriqueG01 != null)
                    {
                        String codeMode = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
                        // Error only when the mode code read under S40.G01.00 is exactly "21";
                        // e.g. code 25 with mode 21 fails, code 25 with mode 22 passes.
                        if (codeMode == "21")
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

    // La classe S40_G15_10_013_002 fait partie du groupe S40_G15_10_013
    [Serializable()]
    public class S40_G15_10_013_002 : SxxDonnee
    {
        public S40_G15_10_013_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
        }
        // Contrôle référentiel C.CH.11 appliqué à la donnée S40.G15.10.013.002
        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // The sibling code is looked up first; if it is missing or not in the list, this
                // item's own value is never examined.
                String code = rubrique.FindValeurDonneeSoeur_AsString("S40.G15.10.013.001", message, null, action);
                if (code == "10" || code == "50" || code == "22" || code == "30" || code == "32")
                {
                    // The comparison is to the exact text "01", so an empty value, "1" or "02" all
                    // produce the error when the sibling code qualifies; e.g. sibling 30 with
                    // value 01 passes.
                    if (valeur != "01")
                    {
                        // Si S40.G15.10.013.001 égale 10, ou 50, ou 22, ou 30, ou 32, 
                        // alors S40.G15.10.013.002 doit être égal à 1
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
        // Contrôle référentiel C.CH.12 appliqué à la donnée S40.G15.10.013.002
        [Serializable()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Same sibling lookup as C.CH.11 but a different code set, so for a given sibling
                // code at most one of the two controls can apply.
                String code = rubrique.FindValeurDonneeSoeur_AsString("S40.G15.10.013.001", message, null, action);
                if (code == "41" || code == "42")
                {
                    // Accepted values are exactly "01" and "02"; e.g. sibling 41 with "03", or
                    // with no value at all, fails.
                    if (valeur != "01" && valeur != "02")
                    {
                        // Si S40.G15.10.013.001 égale 41, ou 42, 
                        // alors S40.G15.10.013.002 doit être égal à 1 ou 2
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
    }

    // La classe S40_G15_10_025_002 fait partie du groupe S40_G15_10_025
    [Serializable()]
    public class S40_G15_10_025_002 : SxxDonnee
    {
        /// <summary>
        /// Registers one control, C.SL.11, an upper bound on this amount.
        /// </summary>
        public S40_G15_10_025_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CSL11(this));
        }
        // Contrôle référentiel C.SL.11 appliqué à la donnée S40.G15.10.025.002
        [Serializable()]
        private class CSL11 : SxxControleDonnee
        {
            internal CSL11(SxxDonnee rubrique) : base(rubrique)
            {
            }
            /// <summary>
            /// Category CSL, unlike the CCH controls used elsewhere in this file.
            /// </summary>
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CSL; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Si S40.G15.10.025.002 est supérieur à 4400, alors erreur 
                Decimal montantIndemnite;
                // Decimal.TryParse uses the current culture; an empty, null or non-numeric value
                // fails to parse and the control passes.
                if (Decimal.TryParse(valeur, out montantIndemnite))
                {
                    // Strictly greater: 4400 passes, 4400.01 fails.
                    if (montantIndemnite > 4400)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
    }

    // La classe S40_G15_10_025_003 fait partie du groupe S40_G15_10_025
    [Serializable()]
    public class S40_G15_10_025_003 : SxxDonnee
    {
        /// <summary>
        /// Registers C.CH.11, which bounds this amount by the value of sibling S40.G15.10.025.004.
        /// </summary>
        public S40_G15_10_025_003(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
        }
        // Contrôle référentiel C.CH.11 appliqué à la donnée S40.G15.10.025.003
        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                Decimal montantIndemnitePlafonnee;
                // An empty or non-numeric own value skips the sibling lookup and passes.
                if (Decimal.TryParse(valeur, out montantIndemnitePlafonnee))
                {
                    // The ceiling comes from the sibling as a nullable decimal; when it is absent
                    // the comparison is skipped and the control passes.
                    Decimal? montantPlafondSecurite = rubrique.FindValeurDonneeSoeur_AsDecimal("S40.G15.10.025.004", message, null, action);
                    if (montantPlafondSecurite != null)
                    {
                        // Equal values pass; e.g. amount 30 against a ceiling of 28 fails, and 28
                        // against 28 passes.
                        if (montantIndemnitePlafonnee > montantPlafondSecurite)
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

    // La classe S40_G15_10_025_004 fait partie du groupe S40_G15_10_025
    [Serializable()]
    public class S40_G15_10_025_004 : SxxDonnee
    {
        public S40_G15_10_025_004(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH11(this));
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
            this.Controles.Add(new CCH14(this));
        }
        // Contrôle référentiel C.CH.11 appliqué à la donnée S40.G15.10.025.004
        [Serializable()]
        private class CCH11 : SxxControleDonnee
        {
            internal CCH11(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 1; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Si S40.G15.10.025.004 n'est pas renseigné 
                // et si S40.G10.10.002.001 égale 22 
                // et si S40.G10.10.002.002 égale 011 ou 012 
                // alors erreur
                if (String.IsNullOrEmpty(valeur))
                {
                    // Only an empty or null value reaches the lookups; any filled value, numeric
                    // or not, passes this control.
                    RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                    if (rubriqueG01 != null)
                    {
                        String codeRaisonArret = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
                        // Both codes must match exactly, raison 22 with motif 011 or 012; e.g. 22
                        // with 013, or 21 with 011, passes.
                        if (codeRaisonArret == "22")
                        {
                            String codeMotifSuspensionTravail = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubrique, action);
                            if (codeMotifSuspensionTravail == "011" || codeMotifSuspensionTravail == "012")
                            {
                                // This overload passes the mandatory-value error code and message,
                                // whereas the other controls in the file use the single-argument
                                // form.
                                rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
        // Contrôle référentiel C.CH.12 appliqué à la donnée S40.G15.10.025.004
        [Serializable()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                Decimal montantPlafondSecurite;
                if (Decimal.TryParse(valeur, out montantPlafondSecurite))
                {
                    if (montantPlafondSecurite >= 28)
                    {
                        RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                        if (rubriqueG01 != null)
                        {
                            String codeRaisonArret = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
                        }
                    }
                }
                return true;
            }
        }
        // Contrôle référentiel C.CH.13 appliqué à la donnée S40.G15.10.025.004
        [Serializable()]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 3; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Si S40.G15.10.025.004 est supérieur ou égal à 28 
                // et si S40.G10.10.002.002 égale 011 ou 012 
                // et si S40.G10.10.002.001 égale 22 
                // et si S43.G05.05.001.001 est différent de 01, 
                // alors erreur
                Decimal montantPlafondSecurite;
                // Parsing and the threshold come first, so a value below 28, an empty one or a
                // non-numeric one never triggers the ancestor lookups; 28 itself qualifies.
                if (Decimal.TryParse(valeur, out montantPlafondSecurite))
                {
                    if (montantPlafondSecurite >= 28)
                    {
                        RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                        if (rubriqueG01 != null)
                        {
                            // The lookups run in sequence, each only if the previous one matched:
                            // motif 011 or 012, then raison 22, then the S43 nature code.
                            String codeMotifSuspensionTravail = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.10.002.002", message, rubrique, action);
                            if (codeMotifSuspensionTravail == "011" || codeMotifSuspensionTravail == "012")
                            {
                                String codeRaisonArret = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.10.002.001", message, rubrique, action);
                                if (codeRaisonArret == "22")
                                {
                                    String natureContratAssociation = rubriqueG01.FindValeurDonneeDescendant_AsString("S43.G05.05.001.001", message, rubrique, action);
                                    // Any result other than exactly "01", including an empty one,
                                    // fails; e.g. 30 with motif 012, raison 22 and nature 02 is an
                                    // error, while nature 01 passes.
                                    if (natureContratAssociation != "01")
                                    {
                                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
        }
        // Contrôle référentiel C.CH.14 appliqué à la donnée S40.G15.10.025.004
        [Serializable()]
        private class CCH14 : SxxControleDonnee
        {
            internal CCH14(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 4; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                return true;
            }
        }
    }

    // La classe S40_G15_20 fait partie du groupe S40_G01
    [Serializable()]
    public class S40_G15_20 : SxxGroupe
    {
        public S40_G15_20(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // Aucun contrôle pour ce groupe
        }
        /// <summary>
        /// Decides whether this group belongs to the message: true only when the message qualifies
        /// and the S40.G10.00.005 code under S40.G01.00 is "11".
        /// </summary>
        protected override bool EstDansMessageConditionnel(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            // Complete, IRC and IP qualify only when the periodicity is not Evenementielle,
            // whereas AttestationEmployeur qualifies whatever the periodicity; e.g. IRC with
            // Evenementielle returns false before any lookup.
            if (((message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.IRC || message == MessageDADSU_Cahier.IP)
                 && rubrique.Dadsu.Periodicite != PeriodiciteDADSU_Cahier.Evenementielle)
                 || message == MessageDADSU_Cahier.AttestationEmployeur)
            {
                // The group's presence depends on a code read under its own S40.G01.00 ancestor.
                RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                if (rubriqueG01 != null)
                {
                    // This lookup is given rubriquesFiltrees, where the controls above pass the
                    // item itself.
                    String code = rubriqueG01.FindValeurDonneeDescendant_AsString("S40.G10.00.005", message, rubriquesFiltrees, action);
                    if (code == "11")
                    {
                        return true;
                    }
                }
            }
            // A non-qualifying message, a missing ancestor or a code other than "11" all end here.
            return false;
        }
    }

    // La classe S40_G15_20_003 fait partie du groupe S40_G15_20
    [Serializable()]
    public class S40_G15_20_003 : SxxDonnee
    {
        public S40_G15_20_003(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // Aucun contrôle pour cette donnée
        }
    }

    // La classe S40_G15_20_004 fait partie du groupe S40_G15_20
    [Serializable()]
    public class S40_G15_20_004 : SxxDonnee
    {
        public S40_G15_20_004(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // Aucun contrôle pour cette donnée
        }
    }

    // La classe S40_G20_00_018_002 fait partie du groupe S40_G20_00_018 Individu type (rubrique).
    [Serializable()]
    public class S40_G20_00_018_002 : SxxDonnee
    {
        /// <summary>
        /// Registers one control, C.CH.12 with index 2; no C.CH.11 is attached to this item.
        /// </summary>
        public S40_G20_00_018_002(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH12(this));
        }
        // Contrôle référentiel C.CH.12 appliqué à la donnée S40.G20.00.018.002
        [Serializable()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Only the value "134" is checked, and only in Complete and TDS messages; other
                // messages pass even for 134.
                if (valeur == "134")
                {
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        // Si S40.G20.00.018.002='134' (intermittent indemnisé)
                        // alors un sous-contrat associé S49.G61.10.001='42' et un sous-contrat associé S49.G61.10.001='43' doivent exister
                        RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                        // Each sub-contract code is searched for separately; the first missing
                        // code returns the error, and in that case the second search is skipped.
                        if (rubriqueG01 != null)
                        {
                            // Contrôle de la présence d'un S49.G61.10.001='42'
                            if (!rubriqueG01.ExistsGroupeDescendantContenantValeur("S49.G61.10", "S49.G61.10.001", "42", message, null, action))
                            {
                                rubriqueErreur = CreateRubriqueErreur(rubrique);
                                return false;
                            }
                            // Contrôle de la présence d'un S49.G61.10.001='43'
                            if (!rubriqueG01.ExistsGroupeDescendantContenantValeur("S49.G61.10", "S49.G61.10.001", "43", message, null, action))
                            {
                                // Reached only when a 42 group exists; both misses raise the same
                                // error, so the report does not show which code is absent.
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

    // La classe S40_G20_00_018_003 fait partie du groupe S40_G20_00_018 Individu type (rubrique).
    [Serializable()]
    public class S40_G20_00_018_003 : SxxDonnee
    {
        /// <summary>
        /// Registers three controls: C.CH.12 inspects S44 groups, while C.CH.13 and C.CH.14 compare
        /// against the population code of the matching activity period.
        /// </summary>
        public S40_G20_00_018_003(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
            this.Controles.Add(new CCH14(this));
        }
        // Contrôle référentiel C.CH.12 appliqué à la donnée S40.G20.00.018.003
        [Serializable()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Any value other than "999", including an empty one, enters; unlike C.CH.13 and
                // C.CH.14, this control applies to every message type.
                if (valeur != "999")
                {
                    // Si S40.G20.00.018.003<>'999', 
                    // alors il ne doit pas y avoir de groupe S44.G03.00 avec S44.G10.10.001='15'
                    RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                    if (rubriqueG01 != null)
                    {
                        // Error when at least one S44.G03.00 group below S40.G01.00 holds
                        // S44.G10.10.001 equal to "15"; with value 999 such groups are allowed.
                        if (rubriqueG01.ExistsGroupeDescendantContenantValeur("S44.G03.00", "S44.G10.10.001", "15", message, null, action))
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        // Contrôle référentiel C.CH.13 appliqué à la donnée S40.G20.00.018.003
        [Serializable()]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 3; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (valeur != "999")
                {
                    // Unlike C.CH.12, this control is restricted to Complete and TDS messages.
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        // Si le sous-contrat est de population = '42', 
                        // alors le code de nature de risque associé S40.G20.00.018.003 doit être égal à '999'
                        Fiches.FSalariePeriodeActivite periodeActivite = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                        if (periodeActivite != null)
                        {
                            // E.g. value 200 with population 42 fails, value 999 with population
                            // 42 passes, and value 200 with population 11 passes here.
                            if (periodeActivite.CodePopulation == "42")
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
        // Contrôle référentiel C.CH.14 appliqué à la donnée S40.G20.00.018.003
        [Serializable()]
        private class CCH14 : SxxControleDonnee
        {
            internal CCH14(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 4; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Same shape as C.CH.13 with value 200 and population 11; a given population code
                // can trigger at most one of the two controls.
                if (valeur != "200")
                {
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        // Si le sous-contrat est de population = '11', 
                        // alors le code de nature de risque associé S40.G20.00.018.003 doit être égal à '200'
                        Fiches.FSalariePeriodeActivite periodeActivite = rubrique.Dadsu.FindSalariePeriodeActivite(rubrique);
                        if (periodeActivite != null)
                        {
                            // E.g. value 999 with population 11 fails here, even though C.CH.13
                            // accepts it.
                            if (periodeActivite.CodePopulation == "11")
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

    // La classe S40_G20_00_018_004 fait partie du groupe S40_G20_00_018 Individu type (rubrique).
    [Serializable()]
    public class S40_G20_00_018_004 : SxxDonnee
    {
        /// <summary>
        /// Registers four controls, each tied to one value of this item: 120, 121, 134 and 122; any
        /// other value passes them all.
        /// </summary>
        public S40_G20_00_018_004(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            this.Controles.Add(new CCH12(this));
            this.Controles.Add(new CCH13(this));
            this.Controles.Add(new CCH14(this));
            this.Controles.Add(new CCH15(this));
        }
        // Contrôle référentiel C.CH.12 appliqué à la rubrique S40_G20_00_018_004
        [Serializable()]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 2; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (valeur == "120")
                {
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        // Si S40.G20.00.018.004='120', et que message = DADS-U ou DSN V2, 
                        // alors il doit y avoir un S43.G05.05.001.001 alimenté à '01' 
                        RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                        if (rubriqueG01 != null)
                        {
                            // This is an existence check only: one matching group anywhere below
                            // S40.G01.00 is enough, whatever the other groups hold.
                            if (!rubriqueG01.ExistsGroupeDescendantContenantValeur("S43.G05.05", "S43.G05.05.001.001", "01", message, null, action))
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
        // Contrôle référentiel C.CH.13 appliqué à la rubrique S40_G20_00_018_004
        [Serializable()]
        private class CCH13 : SxxControleDonnee
        {
            internal CCH13(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 3; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (valeur == "121")
                {
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        // Si S40.G20.00.018.004='121', et que message = DADS-U ou DSN V2, 
                        // alors il doit y avoir un S43.G05.05.001.001 alimenté à '02' 
                        RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                        if (rubriqueG01 != null)
                        {
                            // Same test as C.CH.12 but with "02"; e.g. a declaration holding only
                            // an 01 group fails for value 121 but passes for 120.
                            if (!rubriqueG01.ExistsGroupeDescendantContenantValeur("S43.G05.05", "S43.G05.05.001.001", "02", message, null, action))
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
        // Contrôle référentiel C.CH.14 appliqué à la rubrique S40_G20_00_018_004
        [Serializable()]
        private class CCH14 : SxxControleDonnee
        {
            internal CCH14(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 4; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (valeur == "134")
                {
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        // Si S40.G20.00.018.004='134' (intermittent indemnisé)
                        // alors un sous-contrat associé S49.G61.10.001='40' et un sous-contrat associé S49.G61.10.001='41' doivent exister 
                        RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                        if (rubriqueG01 != null)
                        {
                            List<RubriqueGroupe> contratsSoustrats;
                            // The collection holds every S49.G61.10 group whose code is "40" or
                            // "41". The test below looks for each code separately.
                            contratsSoustrats = rubriqueG01.FindGroupesDescendantsContenantValeurs("S49.G61.10", "S49.G61.10.001", new String[] { "40", "41" }, message, null, action);
                            // Contrôle de la présence d'un S49.G61.10.001='40' et d'un '41'
                            if (!rubriqueG01.ExistsGroupeDescendantContenantValeur("S49.G61.10", "S49.G61.10.001", "40", message, null, action)
                                || !rubriqueG01.ExistsGroupeDescendantContenantValeur("S49.G61.10", "S49.G61.10.001", "41", message, null, action))
                            {
                                // Both codes 40 and 41 must be present; with only 40 groups the
                                // second test is true and the error is raised.
                                rubriqueErreur = CreateRubriqueErreur(rubrique);
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
        // Contrôle référentiel C.CH.15 appliqué à la rubrique S40_G20_00_018_004
        [Serializable()]
        private class CCH15 : SxxControleDonnee
        {
            internal CCH15(SxxDonnee rubrique) : base(rubrique)
            {
            }
            internal override Cahier.ControleGenerique TypeControle { get { return ControleGenerique.CCH; } }
            internal override int Gravite { get { return 1; } }
            protected override int Indice { get { return 5; } }
            protected override bool Validation(String valeur, ref Donnees.RubriqueErreur rubriqueErreur, Donnees.RubriqueBase rubrique, Main.MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // In Complete or TDS messages, value 122 requires some S47.G05.05 group below
                // S40.G01.00.
                if (valeur == "122")
                {
                    if (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS)
                    {
                        // Si S40.G20.00.018.004='122', et que message = DADS-U ou DSN V2, 
                        // alors il doit y avoir un N4DS='S47.G05.05'
                        RubriqueGroupe rubriqueG01 = rubrique.FindAncetre("S40.G01.00");
                        if (rubriqueG01 != null)
                        {
                            // Only the presence of an S47.G05.05 group is tested, not any of the
                            // values it holds.
                            if (!rubriqueG01.ExistsGroupeDescendant("S47.G05.05", message, null, action))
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

    // La classe S40_G20_00_018_007 fait partie du groupe S40_G20_00_018 Individu type (rubrique).
    [Serializable()]
    public class S40_G20_00_018_007 : SxxDonnee
    {
        public S40_G20_00_018_007(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // Aucun contrôle pour cette donnée
        }
    }

    // La classe S40_G20_00_018_011 fait partie du groupe S40_G20_00_018 Individu type (rubrique).
    [Serializable()]
    public class S40_G20_00_018_011 : SxxDonnee
    {
        public S40_G20_00_018_011(SxxGroupe parent, XmlElement element) : base(parent, element)
        {
            // Aucun contrôle pour cette donnée
        }
    }
}
