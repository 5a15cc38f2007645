using System;
using System.Xml;
using System.Collections.Generic;

using AlteTra.CalculsDADSU.Main;
using AlteTra.CalculsDADSU.Donnees;

namespace AlteTra.CalculsDADSU.Cahier
{
    /// <summary>
    /// Groupe structure S80.G01.00
    /// </summary>
    [Serializable]
    public class S80_G01_00 : SxxGroupe
    {
        public S80_G01_00(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// Each S80.G01.00 group is passed to the declaration as an establishment when its record
        /// is created.
        /// </summary>
        internal override void CreationFiche(DADSUBase dadsu, RubriqueGroupe groupe)
        {
            dadsu.AddEtablissement(groupe);
        }

        /// <summary>
        /// Fills codesPopulation with the codes of the S40.G01.00 groups linked to this structure
        /// number. It returns true whether or not any codes were added.
        /// </summary>
        protected override bool RemplitCodesPopulationConditionnel(RubriqueGroupe groupe, List<String> codesPopulation, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action)
        {
            String strIndicatif = groupe.FindValeurDonneeDescendant_AsString("S80.G01.00.001.002", message, rubriquesFiltrees, action);
            // With no structure number there is nothing to match, so the method stops without
            // adding codes.
            if (String.IsNullOrEmpty(strIndicatif))
                return true;
            // The search is limited to S40.G01.00 groups under this group's S20.G01.00 ancestor
            // whose S40.G01.00.005 equals the structure number.
            RubriqueGroupe rubGrp = groupe.FindAncetre("S20.G01.00");
            List<RubriqueGroupe> groupes;
            groupes = rubGrp.FindGroupesDescendantsContenantValeur("S40.G01.00", "S40.G01.00.005", strIndicatif, message, rubriquesFiltrees, action);
            foreach (RubriqueGroupe rub in groupes)
                rub.RemplitCodesPopulation(codesPopulation, message, rubriquesFiltrees, action);
            return true;
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.001.002 Etablissement : N° structure établissement
    /// </summary>
    [Serializable]
    public class S80_G01_00_001_002 : SxxDonnee
    {
        /// <summary>
        /// Four controls are registered in this order: CCH11, CCH14, CCH15 and CCH16.
        /// </summary>
        public S80_G01_00_001_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH14(this));
            Controles.Add(new CCH15(this));
            Controles.Add(new CCH16(this));
        }

        /// <summary>
        /// Stores the item's current value on the enclosing S80.G01.00 group under the item's
        /// Numero. When there is no such ancestor, the change is not recorded.
        /// </summary>
        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe groupe = rubrique.FindAncetre("S80.G01.00");
            if (groupe != null)
                groupe.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
        }

        #region [CCH11] S80.G01.00.001.002 a pour valeur le NIC du S20.G01.00.001
        /// <summary>
        /// The check itself is inherited from SxxControleNic. This class only overrides properties:
        /// the type, severity and index, plus the group and item numbers the base class reads.
        /// </summary>
        [Serializable]
        private class CCH11 : SxxControleNic
        {
            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            /// <summary>
            /// Every control in this file reports type CCH with Gravite 1.
            /// </summary>
            internal override int Gravite
            {
                get { return 1; }
            }

            /// <summary>
            /// Each Indice here equals the last digit of the control's CCH label, for example 1 for
            /// CCH11 and 4 for CCH14.
            /// </summary>
            protected override int Indice
            {
                get { return 1; }
            }

            /// <summary>
            /// The group and item numbers point the base check at the S20.G01.00.001 value inside
            /// the S20.G01.00 group.
            /// </summary>
            protected override String NumeroGroupeContientSiren
            {
                get { return "S20.G01.00"; }
            }

            protected override String NumeroRubriqueSiren
            {
                get { return "S20.G01.00.001"; }
            }
        }
        #endregion

        #region [CCH14] S80.G01.00.001.002 ne figure pas dans une autre occurrence de S80.G01.00
        [Serializable]
        private class CCH14 : SxxControleDonnee
        {
            internal CCH14(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 4; }
            }

            /// <summary>
            /// Fails as soon as any data item returned by FindDonneesCousines, scoped on
            /// S20.G01.00, holds exactly the same string as this value. Passes when no item matches
            /// or the list is empty.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                List<RubriqueDonnee> sameRubs = rubrique.FindDonneesCousines("S20.G01.00", message, null, action);
                String valeurCmp;
                foreach (RubriqueDonnee rub in sameRubs)
                {
                    valeurCmp = rub.Valeur;
                    // The comparison is an ordinal string equality, so values differing only in
                    // case or padding do not clash.
                    if (valeurCmp == valeur)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion

        #region [CCH15] Si S80.G01.00.004.002 n'est pas renseigné alors S80.G01.00.001.002 figure dans S40.G01.00.005 ou S70.G05.00.001
        [Serializable]
        private class CCH15 : SxxControleDonnee
        {
            internal CCH15(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 5; }
            }

            /// <summary>
            /// The whole check is skipped when EstNeant is true for this message. It then passes
            /// only if the structure number appears in an S40.G01.00.005 or in an S70.G05.00.001
            /// under the S20.G01.00 ancestor.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Attention aux cas des Néant
                if (!rubrique.Dadsu.EstNeant(message))
                {
                    String strDossier = rubrique.FindValeurDonneeSoeur_AsString("S80.G01.00.004.002", message, null, action);
                    if (String.IsNullOrEmpty(strDossier))
                    {
                        RubriqueGroupe rubGrp = rubrique.FindAncetre("S20.G01.00");
                        if (!rubGrp.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G01.00.005", valeur, message, null, action))
                        {
                            // The S70.G05.00 search is tried only when no S40.G01.00 group
                            // matched. An error is raised when neither search finds the value.
                            if (!rubGrp.ExistsGroupeDescendantContenantValeur("S70.G05.00", "S70.G05.00.001", valeur, message, null, action))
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
        #endregion

        #region [CCH16] Deux occurrences de S20.G01.00 avec S20.G01.00.004.002 = 51 et S20.G01.00.004.001 = 01, 02 ou 12 ont des S20.G01.00.005 différents
        [Serializable]
        private class CCH16 : SxxControleDonnee
        {
            internal CCH16(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 6; }
            }

            /// <summary>
            /// Reads the S20.G01.00 group values rather than this item's own value. The control
            /// fails when another S20.G01.00 under the same S10.G01.00 root has the same qualifying
            /// pair and the same S20.G01.00.005.
            /// </summary>
            protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                RubriqueGroupe groupe = rubrique.FindAncetre("S20.G01.00");
                // Without an S20.G01.00 ancestor, or when any of the three values read next is
                // empty, the control passes.
                if (groupe == null)
                    return true;
                String strSignification = groupe.FindValeurDonneeDescendant_AsString("S20.G01.00.004.002", message, rubrique, action);
                if (String.IsNullOrEmpty(strSignification))
                    return true;
                String strType = groupe.FindValeurDonneeDescendant_AsString("S20.G01.00.004.001", message, rubrique, action);
                if (String.IsNullOrEmpty(strType))
                    return true;
                String strValCourante = groupe.FindValeurDonneeDescendant_AsString("S20.G01.00.005", message, rubrique, action);
                if (String.IsNullOrEmpty(strValCourante))
                    return true;
                // The pair qualifies only when 004.002 is "51" and 004.001 is "01", "02" or "12".
                // With 004.002 "51" and 004.001 "03", no comparison is made.
                if (strSignification == "51")
                {
                    // Type ===01===02===12
                    if ((strType == "01") || (strType == "02") || (strType == "12"))
                    {
                        // Every S20.G01.00 group under the S10.G01.00 root is scanned.
                        RubriqueGroupe groupeRoot = groupe.FindAncetre("S10.G01.00");
                        foreach (RubriqueGroupe gp in groupeRoot.FindGroupesDescendants("S20.G01.00", message, null, action))
                        {
                            // The current group is skipped by reference, so it is never compared
                            // with itself.
                            if (gp != groupe)
                            {
                                String strg20_2_002 = gp.FindValeurDonneeDescendant_AsString("S20.G01.00.004.002", message, rubrique, action);
                                String strg20_1_001 = gp.FindValeurDonneeDescendant_AsString("S20.G01.00.004.001", message, rubrique, action);
                                String strg20_code = gp.FindValeurDonneeDescendant_AsString("S20.G01.00.005", message, rubrique, action);
                                // Example: the current group has "51", "02" and code "X", and
                                // another group has "51", "12" and code "X". Both pairs qualify
                                // and the codes are equal, so an error is raised.
                                if (strg20_2_002 == "51")
                                {
                                    // Type ===01===02===12
                                    if ((strg20_1_001 == "01") || (strg20_1_001 == "02") || (strg20_1_001 == "12"))
                                    {
                                        // Valeurs differentes
                                        if (strg20_code == strValCourante)
                                        {
                                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Donnée structure S80.G01.00.002
    /// </summary>
    [Serializable]
    public class S80_G01_00_002 : SxxDonnee
    {
        public S80_G01_00_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// Mirrors the structure number item: the current value is stored on the enclosing
        /// S80.G01.00 group under this item's Numero, and nothing is stored when no such ancestor
        /// exists.
        /// </summary>
        public override void OnValeurChanged(RubriqueDonnee rubrique, string oldValeur, string newValeur)
        {
            RubriqueGroupe groupe = rubrique.FindAncetre("S80.G01.00");
            if (groupe != null)
                groupe.MemoriseValeur(rubrique.Numero, rubrique.Valeur);
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.001
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_001 : SxxDonneeAdresseComplement
    {
        /// <summary>
        /// All behaviour comes from SxxDonneeAdresseComplement. The constructor only forwards the
        /// parent and element.
        /// </summary>
        public S80_G01_00_003_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.006
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_006 : SxxDonneeAdresseVoie
    {
        public S80_G01_00_003_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.007
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_007 : SxxDonneeAdresseInseeCommune
    {
        /// <summary>
        /// Validation and formatting come from SxxDonneeAdresseInseeCommune. This class only binds
        /// it to the item number.
        /// </summary>
        public S80_G01_00_003_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.009
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_009 : SxxDonneeAdresseServiceDistribution
    {
        public S80_G01_00_003_009(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.010
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_010 : SxxDonneeAdresseCodePostal
    {
        /// <summary>
        /// Postal code rules come from SxxDonneeAdresseCodePostal. No control is added here.
        /// </summary>
        public S80_G01_00_003_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.012
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_012 : SxxDonneeAdresseLocalite
    {
        public S80_G01_00_003_012(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.013
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_013 : SxxDonneeAdresseCodePays
    {
        /// <summary>
        /// Country code rules come from SxxDonneeAdresseCodePays.
        /// </summary>
        public S80_G01_00_003_013(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.016
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_016 : SxxDonneeAdresseCodeDistributionEtranger
    {
        public S80_G01_00_003_016(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.003.017
    /// </summary>
    [Serializable]
    public class S80_G01_00_003_017 : SxxDonneeAdresseIdentiteDestinataire
    {
        public S80_G01_00_003_017(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.004.001
    /// </summary>
    [Serializable]
    public class S80_G01_00_004_001 : SxxDonnee
    {
        public S80_G01_00_004_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        /// <summary>
        /// Required only for Complete or TDS messages in an annual declaration. For example, a TDS
        /// message in a declaration that is not annual makes it optional here.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            return (message == MessageDADSU_Cahier.Complete || message == MessageDADSU_Cahier.TDS) && rubrique.Dadsu.Periodicite == PeriodiciteDADSU_Cahier.Annuelle;
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.004.002
    /// </summary>
    [Serializable]
    public class S80_G01_00_004_002 : SxxDonnee
    {
        /// <summary>
        /// Two controls are registered: CCH11, which ties the file number to the meaning item, and
        /// CCH12, which ties it to the S40 links.
        /// </summary>
        public S80_G01_00_004_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
            Controles.Add(new CCH12(this));
        }

        #region [CCH11] S80.G01.00.004.002 Numéro de dossier -> S80.G01.00.004.001 Signification -> Valeur n'est pas 0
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

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 1; }
            }

            protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!String.IsNullOrEmpty(valeur))
                {
                    int? o_signification = rubrique.FindValeurDonneeSoeur_AsInt32("S80.G01.00.004.001", message, null, action);
                    // A sibling of "00" gives 0 and passes, and "02" gives 2 and fails. When the
                    // helper returns no integer value (HasValue false), the control passes.
                    if (o_signification.HasValue && o_signification.Value != 0)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }
                }
                return true;
            }
        }
        #endregion

        #region [CCH12] S80.G01.00.004.002 interdit si S80.G01.00.001.002 figure dans S40.G01.00.005
        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 2; }
            }

            /// <summary>
            /// A filled file number fails when the structure number of the same group appears as
            /// S40.G01.00.005 in a group under the S20.G01.00 ancestor.
            /// </summary>
            protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!String.IsNullOrEmpty(valeur))
                {
                    String strNomUsage = rubrique.FindValeurDonneeSoeur_AsString("S80.G01.00.001.002", message, null, action);
                    if (!String.IsNullOrEmpty(strNomUsage))
                    {
                        RubriqueGroupe groupeRoot = rubrique.FindAncetre("S20.G01.00");
                        if (groupeRoot.ExistsGroupeDescendantContenantValeur("S40.G01.00", "S40.G01.00.005", strNomUsage, message, null, action))
                        {
                            // This failure uses the not-authorised error code and message instead
                            // of the control's default error.
                            rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurRubriqueNonAutorisee, DADSUMessages.RubriqueNonAutorisee);
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Donnée structure S80.G01.00.005
    /// </summary>
    [Serializable]
    public class S80_G01_00_005 : SxxDonnee
    {
        public S80_G01_00_005(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.006
    /// </summary>
    [Serializable]
    public class S80_G01_00_006 : SxxDonnee
    {
        public S80_G01_00_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.00.007.001
    /// </summary>
    [Serializable]
    public class S80_G01_00_007_001 : SxxDonnee
    {
        /// <summary>
        /// Only CCH12 is registered, so it is the control that runs for this item.
        /// </summary>
        public S80_G01_00_007_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH12(this));
        }

        /// <summary>
        /// Makes the item required when at least one S30.G01.00 group under the S20.G01.00
        /// ancestor, matched on S40.G01.00.005 against this group's structure number, contains an
        /// S65.G40.05 group.
        /// </summary>
        protected override bool EstObligatoireConditionnelBis(RubriqueBase rubrique, MessageDADSU_Cahier message, List<RubriqueBase> rubriquesFiltrees, SxxBase.Action action, bool pourEclatement)
        {
            String strNomUsage = rubrique.FindValeurDonneeSoeur_AsString("S80.G01.00.001.002", message, null, action);
            RubriqueGroupe groupeRoot = rubrique.FindAncetre("S20.G01.00");
            // With no S20.G01.00 ancestor or no structure number there is nothing to match, so the
            // item is not required.
            if (groupeRoot == null)
                return false;
            if (String.IsNullOrEmpty(strNomUsage))
                return false;
            List<RubriqueGroupe> groupesSIRET = groupeRoot.FindGroupesDescendantsContenantValeur("S30.G01.00", "S40.G01.00.005", strNomUsage, message, rubriquesFiltrees, action);
            bool existe;
            foreach (RubriqueGroupe g in groupesSIRET)
            {
                // The loop stops at the first matching group that has an S65.G40.05 descendant.
                existe = g.ExistsGroupeDescendant("S65.G40.05", message, rubriquesFiltrees, action);
                if (existe)
                    return true;
            }
            return false;
        }

        #region [CCH11] Si S80.G01.00.001.002 figure dans S40.G01.00.005 d'une occurrence de S30.G01.00 ayant un S65.G40.05 renseigné alors S80.G01.00.007.001 est obligatoire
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

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 1; }
            }

            protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (String.IsNullOrEmpty(valeur))
                {
                    String strNomUsage = rubrique.FindValeurDonneeSoeur_AsString("S80.G01.00.001.002", message, null, action);
                    RubriqueGroupe groupeRoot = rubrique.FindAncetre("S20.G01.00");
                    if (groupeRoot != null)
                    {
                        if (!String.IsNullOrEmpty(strNomUsage))
                        {
                            List<RubriqueGroupe> groupesSIRET = groupeRoot.FindGroupesDescendantsContenantValeur("S30.G01.00", "S40.G01.00.005", strNomUsage, message, null, action);
                            bool estAutrePersonne;
                            foreach (RubriqueGroupe gp in groupesSIRET)
                            {
                                List<RubriqueGroupe> fiche65_40_05 = gp.FindGroupesDescendants("S65.G40.05", message, null, action);
                                estAutrePersonne = false;
                                foreach (RubriqueGroupe grp in fiche65_40_05)
                                {
                                    List<RubriqueDonnee> donnees = grp.GetDonneesEnfantsPourMessageEtAction(null, message, null, action);
                                    foreach (RubriqueDonnee donnee in donnees)
                                    {
                                        if (!String.IsNullOrEmpty(donnee.Valeur))
                                        {
                                            estAutrePersonne = true;
                                            break;
                                        }
                                    }
                                    if (estAutrePersonne)
                                        break;
                                }
                                if (estAutrePersonne)
                                {
                                    rubriqueErreur = CreateRubriqueErreur(rubrique, DADSUMessages.CodeErreurValeurObligatoire, DADSUMessages.ValeurObligatoire);
                                    return false;
                                }
                            }
                        }
                    }
                }
                return true;
            }
        }
        #endregion

        #region [CCH12] Condition sur code NAF et section prud'homale
        [Serializable]
        private class CCH12 : SxxControleDonnee
        {
            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 2; }
            }

            /// <summary>
            /// An empty value passes. A filled value is compared with the section derived from the
            /// sibling code in S80.G01.00.006.
            /// </summary>
            protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!String.IsNullOrEmpty(valeur))
                {
                    // S80.G01.00.006 Code NAF APE
                    String codeNaf = rubrique.FindValeurDonneeSoeur_AsString("S80.G01.00.006", message, null, action);
                    if (!String.IsNullOrEmpty(codeNaf))
                    {
                        String codeAttendu = FindSectionPrudhomaleDepuisCodeNaf(codeNaf);
                        // A null result means the code maps to no section, and the control then
                        // passes whatever the value is.
                        if (((codeAttendu != null)) && (valeur != codeAttendu))
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }

            /// <summary>
            /// Exact codes and narrow code ranges are tested first. Only when none matches does it
            /// fall back to ranges on the first two characters, so the exceptions override the
            /// prefix rules. For example, "4110C" gives "04" before its prefix "41" could give
            /// "01", and "5815Z" lies between "5811Z" and "5819Z" as strings, so it gives "01".
            /// </summary>
            private string FindSectionPrudhomaleDepuisCodeNaf(string codeNaf)
            {
                if ((codeNaf == "0311Z") || (codeNaf == "0312Z"))
                    return "01";
                else if (codeNaf == "1013B")
                    return "02";
                else if ((codeNaf == "4110A") || (codeNaf == "4110B") || (codeNaf == "4110D"))
                    return "02";
                else if ((codeNaf == "4110C") || (codeNaf == "4939C"))
                    return "04";
                else if ((String.Compare(codeNaf, "5811Z") >= 0) && (String.Compare(codeNaf, "5819Z") <= 0))
                    return "01";
                else if ((String.Compare(codeNaf, "5821Z") >= 0) && (String.Compare(codeNaf, "5829C") <= 0))
                    return "04";
                else if (codeNaf == "5913B")
                    return "01";
                else if (codeNaf == "6391Z")
                    return "01";
                else if ((codeNaf == "7010Z") || (codeNaf == "7420Z"))
                    return "02";
                else if (codeNaf == "7740Z")
                    return "04";
                else if ((codeNaf == "7911Z") || (codeNaf == "7912Z"))
                    return "02";
                else if (codeNaf == "8130Z")
                    return "03";
                else if ((codeNaf == "8220Z") || (codeNaf == "8690F") || (codeNaf == "9313Z"))
                    return "02";
                else if ((codeNaf == "9511Z") || (codeNaf == "9524Z"))
                    return "01";
                else
                {
                    // 2 premiers caractères
                    string r1 = codeNaf.Substring(0, 2);
                    // Prefix ranges are compared as two-character strings. "4520A" has prefix
                    // "45", which lies within "45" to "56", so the result is "02". Prefixes with
                    // no branch, such as "04", "40", "44", "57", "58" or "76", return null.
                    if ((String.Compare(r1, "01") >= 0) && (String.Compare(r1, "03") <= 0))
                        return "03";
                    else if ((String.Compare(r1, "05") >= 0) && (String.Compare(r1, "36") <= 0))
                        return "01";
                    else if ((String.Compare(r1, "37") >= 0) && (String.Compare(r1, "39") <= 0))
                        return "02";
                    else if ((String.Compare(r1, "41") >= 0) && (String.Compare(r1, "43") <= 0))
                        return "01";
                    else if ((String.Compare(r1, "45") >= 0) && (String.Compare(r1, "56") <= 0))
                        return "02";
                    else if ((r1 == "59") || (r1 == "60"))
                        return "04";
                    else if (r1 == "61")
                        return "02";
                    else if ((r1 == "62") || (r1 == "63"))
                        return "04";
                    else if ((String.Compare(r1, "64") >= 0) && (String.Compare(r1, "68") <= 0))
                        return "02";
                    else if ((String.Compare(r1, "69") >= 0) && (String.Compare(r1, "75") <= 0))
                        return "04";
                    else if (r1 == "77")
                        return "02";
                    else if ((String.Compare(r1, "78") >= 0) && (String.Compare(r1, "80") <= 0))
                        return "04";
                    else if (r1 == "81")
                        return "02";
                    else if ((String.Compare(r1, "82") >= 0) && (String.Compare(r1, "94") <= 0))
                        return "04";
                    else if ((r1 == "95") || (r1 == "96"))
                        return "02";
                    else if ((String.Compare(r1, "97") >= 0) && (String.Compare(r1, "99") <= 0))
                        return "04";
                    else
                        return null;
                }
            }

        }
        #endregion
    }

    /// <summary>
    /// Donnée structure S80.G01.00.007.002
    /// </summary>
    [Serializable]
    public class S80_G01_00_007_002 : SxxDonnee
    {
        public S80_G01_00_007_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.01.001
    /// </summary>
    [Serializable]
    public class S80_G01_01_001 : SxxDonnee
    {
        /// <summary>
        /// A single control is registered, checking this value against the S45.G05.00 occurrences
        /// of the establishment.
        /// </summary>
        public S80_G01_01_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            Controles.Add(new CCH11(this));
        }

        #region [CCH11] S80.G01.01.001 interdit si une occurrence S45.G05.00 de l'établissement a S45.G05.00.005 égal à S80.G01.01.001 et S45.G05.00.001 égal à S80.G01.01.002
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

            internal override int Gravite
            {
                get { return 1; }
            }

            protected override int Indice
            {
                get { return 1; }
            }

            /// <summary>
            /// Fails when an S45.G05.00 group, found under the S40.G01.00 groups matching this
            /// structure number, has S45.G05.00.005 equal to this value and S45.G05.00.001 equal to
            /// the sibling S80.G01.01.002.
            /// </summary>
            protected override bool Validation(String valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                bool rubriqueNonAutorisee = false;
                String strDureeP = rubrique.FindValeurDonneeSoeur_AsString("S80.G01.01.002", message, null, action); // Durée particulière
                RubriqueGroupe grp80Root = rubrique.FindAncetre("S80.G01.00");
                RubriqueGroupe grp20Root = rubrique.FindAncetre("S20.G01.00");
                // Both ancestors are needed. If either is missing, nothing is searched and the
                // control passes.
                if (grp20Root != null && grp80Root != null)
                {
                    // The structure number is read from the S80.G01.00 ancestor. An empty one
                    // makes the control pass.
                    String strNomUsage = grp80Root.FindValeurDonneeDescendant_AsString("S80.G01.00.001.002", message, rubrique, action);
                    if (!String.IsNullOrEmpty(strNomUsage))
                    {
                        List<RubriqueGroupe> grp40s = grp20Root.FindGroupesDescendantsContenantValeur("S40.G01.00", "S40.G01.00.005", strNomUsage, message, null, action);
                        foreach (RubriqueGroupe grp40 in grp40s)
                        {
                            List<RubriqueGroupe> grp45s = grp40.FindGroupesDescendants("S45.G05.00", message, null, action);
                            foreach (RubriqueGroupe gp in grp45s)
                            {
                                String strDureeP2 = gp.FindValeurDonneeDescendant_AsString("S45.G05.00.001", message, rubrique, action);
                                String strEffectif = gp.FindValeurDonneeDescendant_AsString("S45.G05.00.005", message, rubrique, action);
                                // Example: with this value "10" and sibling "A", a group holding
                                // "10" in .005 and "A" in .001 makes the rubric not authorised. A
                                // group holding "10" and "B" does not.
                                if (strEffectif == valeur)
                                {
                                    if (strDureeP2 == strDureeP)
                                    {
                                        rubriqueNonAutorisee = true;
                                        break;
                                    }
                                }
                            }
                            // The flag breaks the outer loop as well, so the search stops at the
                            // first clash.
                            if (rubriqueNonAutorisee)
                                break;
                        }
                    }
                }
                if (rubriqueNonAutorisee)
                {
                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                    return false;
                }
                return true;
            }
        }
        #endregion
    }

    /// <summary>
    /// Donnée structure S80.G01.01.002
    /// </summary>
    [Serializable]
    public class S80_G01_01_002 : SxxDonnee
    {
        /// <summary>
        /// This item has no controls of its own. Its value is read as a sibling by CCH11 of
        /// S80.G01.01.001 and compared with S45.G05.00.001.
        /// </summary>
        public S80_G01_01_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }

    /// <summary>
    /// Donnée structure S80.G01.01.003
    /// </summary>
    [Serializable]
    public class S80_G01_01_003 : SxxDonnee
    {
        /// <summary>
        /// Plain data item with no controls or overrides. Its behaviour comes entirely from
        /// SxxDonnee.
        /// </summary>
        public S80_G01_01_003(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }
    }
}
