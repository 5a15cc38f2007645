using System;
using System.Xml;
using System.Text.RegularExpressions;
using AlteTra.CalculsDADSU.Donnees;
using AlteTra.CalculsDADSU.Main;

namespace AlteTra.CalculsDADSU.Cahier
{
    #region S20.G01.00.009.006 : Voie d'adresse
    [Serializable]
    public class S20_G01_00_009_006 : SxxDonneeAdresseVoie
    {
        #region Constructeur

        public S20_G01_00_009_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.006 : Voie d'adresse

    #region S20.G01.00.009.007 : Code INSEE commune
    [Serializable]
    public class S20_G01_00_009_007 : SxxDonneeAdresseInseeCommune
    {
        #region Constructeur

        public S20_G01_00_009_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.007 : Code INSEE commune

    #region S20.G01.00.009.009 : Service de distribution
    [Serializable]
    public class S20_G01_00_009_009 : SxxDonneeAdresseServiceDistribution
    {
        #region Constructeur

        public S20_G01_00_009_009(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.009 : Service de distribution

    #region S20.G01.00.009.010 : Code postal
    [Serializable]
    public class S20_G01_00_009_010 : SxxDonneeAdresseCodePostal
    {
        #region Constructeur

        public S20_G01_00_009_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.010 : Code postal

    #region S20.G01.00.009.012 : Localité
    [Serializable]
    public class S20_G01_00_009_012 : SxxDonneeAdresseLocalite
    {
        #region Constructeur

        public S20_G01_00_009_012(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.012 : Localité

    #region S20.G01.00.009.013 : Code pays
    [Serializable]
    public class S20_G01_00_009_013 : SxxDonneeAdresseCodePays
    {
        #region Constructeur

        public S20_G01_00_009_013(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.013 : Code pays

    #region S20.G01.00.009.016 : Code distribution étranger
    [Serializable]
    public class S20_G01_00_009_016 : SxxDonneeAdresseCodeDistributionEtranger
    {
        #region Constructeur

        public S20_G01_00_009_016(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.016 : Code distribution étranger

    #region S20.G01.00.009.017 : Identité destinataire
    [Serializable]
    public class S20_G01_00_009_017 : SxxDonneeAdresseIdentiteDestinataire
    {
        #region Constructeur

        public S20_G01_00_009_017(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.009.017 : Identité destinataire

    #region S20.G01.00.013.001 : Nom usuel
    [Serializable]
    public class S20_G01_00_013_001 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_00_013_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.013.001 : Nom usuel

    #region S20.G01.00.013.002 : Prénom
    [Serializable]
    public class S20_G01_00_013_002 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_00_013_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.013.002 : Prénom

    #region S20.G01.00.013.003 : Sexe
    [Serializable]
    public class S20_G01_00_013_003 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_00_013_003(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.013.003 : Sexe

    #region S20.G01.00.013.004 : Date de naissance
    [Serializable]
    public class S20_G01_00_013_004 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_00_013_004(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.00.013.004 : Date de naissance

    #region S20.G01.00.018 : Code période

    // On confond la périodicité et la période - valeur des 6 dernières caractères de la rubrique
    [Serializable]
    public class S20_G01_00_018 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_00_018(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // CCH-11 Module cahier des charges pour lecture IRC logiciel (lecture d'une période mensuelle, trimestrielle ou semestrielle pour un cadre autre que la DADSU)

            // Code générique : CCH
            // Indice de contrôle : 11
            // Libellé : Module cahier des charges pour lecture IRC logiciel
            // Message : (critère)

            // Formule
            // < S20.G01.00.018 >  > < A00 >*
            // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'A00'
            // 1 : S20.G01.00.018
            // 2 : 'A00'

            // Rubrique(s) utilisées sous condition
            // I : S20.G01.00  si Code critère = Complete ou TDS ou IRC
            
            Controles.Add(new CCH11(this));

            // CCH-12
            // Module cahier des charges pour lecture IRC logiciel (lecture d'une période
            // A00 pour 38 déclaration CAISSES DE CONGES ET INTEMPERIES BTP)

            // Code générique : CCH
            // Indice de contrôle : 12
            // Libellé : Module cahier des charges pour lecture IRC logiciel
            // Message : (critère)

            // Formule
            // < S20.G01.00.018 >  > < M00 > ou < T00 > ou < S00 > ou < S01 > ou < S02 >*
            // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'M00' et 'T00' et 'S00' et 'S01' et 'S02'
            // 1 : S20.G01.00.018
            // 2 : 'M00'
            // 3 : 'T00'
            // 4 : 'S00'
            // 5 : 'S01'
            // 6 : 'S02'

            // Rubrique(s) utilisées sous condition
            // I : S20.G01.00  si Code critère = CaissesCongesIntemperiesBTP
            
            Controles.Add(new CCH12(this));

            // CCH-13
            // Module pour saisie attestation employeur (période mensuelle de l'EVE dans les rappels)

            // Code générique : CCH
            // Indice de contrôle : 13
            // Libellé : Module pour saisie attestation employeur
            // Message : (critère)

            // Formule
            // < S20.G01.00.018 > >'' > < EVE >*
            // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'EVE'
            // 1 : S20.G01.00.018
            // 2 : 'EVE'

            // Rubrique(s) utilisées sous condition
            // I : S20.G01.00  si Code critère = AttestationEmployeur
            
            Controles.Add(new CCH13(this));

            // CCH-14
            // Module cahier des charges Régularisation avec le code IP
            // Comparaison code période de la DADS THEORIQUE : Si code période="A00",Massage erreur sur le code IP sinon,pas d'érreur sur ce code IP

            // Code générique : CCH
            // Indice de contrôle : 14
            // Libellé : Module cahier des charges Régularisation avec le code IP
            // Message : (critère)

            // Formule
            // < IP > >'' > < A00 > ou < T01 > ou < T02 > ou < T03 > ou < T04 > ou < EVE >*
            // lvRubrique1.Valeur = IP --> lvLiteral1.Valeur = 'A00' et 'T01' et 'T02' et 'T03' et 'T04' et 'EVE'
            // 1 : 'IP'
            // 2 : 'A00'
            // 3 : 'T01'
            // 4 : 'T02'
            // 5 : 'T03'
            // 6 : 'T04'
            // 7 : 'EVE'

            // Rubrique(s) utilisées sous condition
            // I : S20.G01.00  si Code critère = IP
            
            Controles.Add(new CCH14(this));

            // CCH-16
            // Module pour cadre trimestriel 

            // Code générique : CCH
            // Indice de contrôle : 16
            // Libellé : Module pour cadre trimestriel 
            // Message : (critère)

            // Formule
            // < S20.G01.00.018 > = < T01 > ou < T02 > ou < T03 > ou < T04 > et<br />
            // < S20.G01.00.004.001 > >'' < S20.G01.00.018 > <> < S20.G01.00.018 ><br />
            // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'T01' et 'T02' et 'T03' et 'T04' et lvLiteral2.Valeur = lvRubrique2.Valeur --> lvLiteral2.Valeur in ((lvLiteral1.Valeur))<br />
            // lvRubrique1.Valeur = S20.G01.00.004.001 --> lvLiteral1.Valeur = lvRubrique2.Valeur<br />
            // 1 : S20.G01.00.018<br />
            // 2 : 'T01'<br />
            // 3 : 'T02'<br />
            // 4 : 'T03'<br />
            // 5 : 'T04'<br />
            // 6 : S20.G01.00.004.001<br />
            // 7 : '08'

            // Rubrique(s) utilisées sous condition
            // I : S20.G01.00  si Code critère = IP
            
            Controles.Add(new CCH16(this));

            // CCH-17
            // Module pour cadre trimestriel  - Controle "EVE" existant deja pour rubrique S20.G01.00.004.001

            // Code générique : CCH
            // Indice de contrôle : 17
            // Libellé : Module pour cadre trimestriel  - Controle "EVE" existant deja pour rubrique S20.G01.00.004.001
            // Message : (critère)

            // Formule
            // 0 = < S20.G01.00.018 > = < EVE > et<br />
            // < S20.G01.00.004.001 > >'' < S20.G01.00.018 > <> < S20.G01.00.018 ><br />
            // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'EVE' et lvLiteral2.Valeur = lvRubrique2.Valeur --> lvLiteral2.Valeur in ((lvLiteral1.Valeur))<br />
            // lvRubrique1.Valeur = S20.G01.00.004.001 --> lvLiteral1.Valeur = lvRubrique2.Valeur<br />
            // 1 : S20.G01.00.018<br />
            // 2 : 'EVE'<br />
            // 3 : S20.G01.00.004.001<br />
            // 4 : '08'

            // Rubrique(s) utilisées sous condition
            // I : S20.G01.00  si Code critère = IP
            
            Controles.Add(new CCH17(this));

            // CCH-18
            // Module pour régularisation CHQ (code période des bordereaux réels)

            // Code générique : CCH
            // Indice de contrôle : 18
            // Libellé : Module pour régularisation CHQ (code période des bordereaux réels)
            // Message : (critère)

            // Formule
            // < MSA > >'' < T01 > ou < T02 > ou < T03 > ou < T04 >*
            // lvRubrique1.Valeur = MSA --> lvLiteral1.Valeur = 'T01' et 'T02' et 'T03' et 'T04'
            // 1 : 'MSA'
            // 2 : 'T01'
            // 3 : 'T02'
            // 4 : 'T03'
            // 5 : 'T04'

            // Rubrique(s) utilisées sous condition
            // I : S20.G01.00  si Code critère = MSA
            
            Controles.Add(new CCH18(this));

        }

        /// <summary>
        /// Maps a period code to its periodicity by its first letter only, so "T03" and "TXX" both
        /// give Trimestrielle. A null or empty value, or an unknown first letter, falls back to
        /// Annuelle rather than failing.
        /// </summary>
        public static PeriodiciteDADSU_Cahier GetPeriodiciteFromString(string valeur)
        {
            if (string.IsNullOrEmpty(valeur))
                return PeriodiciteDADSU_Cahier.Annuelle;
            switch (valeur[0])
            {
                case 'A':
                    return PeriodiciteDADSU_Cahier.Annuelle;
                case 'M':
                    return PeriodiciteDADSU_Cahier.Mensuelle;
                case 'T':
                    return PeriodiciteDADSU_Cahier.Trimestrielle;
                case 'S':
                    return PeriodiciteDADSU_Cahier.Semestrielle;
                case 'E':
                    return PeriodiciteDADSU_Cahier.Evenementielle;
                default:
                    return PeriodiciteDADSU_Cahier.Annuelle;
            }
        }

        /// <summary>
        /// Builds the period code from the declaration's periodicity and the month of FinPeriode.
        /// For a period ending in August: monthly gives "M08", quarterly gives (8-1)/3+1 = 3, so
        /// "T03", and half-yearly gives (8-1)/6+1 = 2, so "S02". Any periodicity not listed returns
        /// null.
        /// </summary>
        public override string ValeurCalculee(RubriqueBase rubrique)
        {
            switch (rubrique.Dadsu.Periodicite)
            {
                case PeriodiciteDADSU_Cahier.Annuelle:
                    return "A00";
                case PeriodiciteDADSU_Cahier.Evenementielle:
                    return "EVE";
                case PeriodiciteDADSU_Cahier.Mensuelle:
                    return "M" + rubrique.Dadsu.FinPeriode.Month.ToString("00");
                case PeriodiciteDADSU_Cahier.Trimestrielle:
                    // Integer division maps months 1-3 to 1, 4-6 to 2, 7-9 to 3 and 10-12 to 4.
                    // The "00" format pads the number to two digits.
                    int trimestre = (rubrique.Dadsu.FinPeriode.Month - 1) / 3 + 1;
                    return "T" + trimestre.ToString("00");
                case PeriodiciteDADSU_Cahier.Semestrielle:
                    // Months 1-6 give 1 and months 7-12 give 2, so the result is always "S01" or
                    // "S02".
                    int semestre = (rubrique.Dadsu.FinPeriode.Month - 1) / 6 + 1;
                    return "S" + semestre.ToString("00");
                default:
                    return null;
            }
        }

        #endregion Constructeur

        #region Contrôles génériques

        /// <summary>
        /// CCH-11 Module cahier des charges pour lecture IRC logiciel (lecture d'une période mensuelle, trimestrielle ou semestrielle pour un cadre autre que la DADSU)
        /// </summary>
        [Serializable]
        class CCH11 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 1; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// An empty value or "A00" always passes. Any other value is rejected only for the
            /// Complete, TDS, IRC and HonorairesSeuls criteria. For all other criteria it passes.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Si la rubrique vaut A00
                // Formule
                // < S20.G01.00.018 >  > < A00 >*
                // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'A00'
                // 1 : S20.G01.00.018
                // 2 : 'A00'

                if (string.IsNullOrEmpty(valeur) || valeur == "A00")
                    return true;

                // Critères
                // Complete (CHQPER) – La restitution est exhaustive, complète et s’appuie sur l’ensemble des points
                // TDS (TDSPER) - Les périodes peuvent être déclarées par un tiers déclarant
                // IRC (IRC) – Restitution en attente des événements liés aux DIRC
                // HonorairesSeuls : (Cf IRC) - La SIRET du bénéficiaire est l’emetteur lui même
                if (message == MessageDADSU_Cahier.Complete ||
                    message == MessageDADSU_Cahier.TDS ||
                    message == MessageDADSU_Cahier.IRC ||
                    message == MessageDADSU_Cahier.HonorairesSeuls)
                {
                    // The error carries the criterion name and "A00" as the expected value for the
                    // message text.
                    rubriqueErreur = CreateRubriqueErreur(rubrique, CodeErreur, null, SxxBase.MessageEnumToString(message), "A00");
                    return false;
                }

                return true;
            }

            #endregion Méthodes
        }

        /// <summary>
        /// CCH-12 Module cahier des charges pour lecture IRC logiciel (lecture d'une période A00 pour 38 déclaration CAISSES DE CONGES ET INTEMPERIES BTP)
        /// </summary>
        [Serializable]
        class CCH12 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 2; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// This check works as an exclusion list. It fails only when the value is one of M00,
            /// T00, S00, S01 or S02 and the criterion is CaissesCongesIntemperiesBTP. Every other
            /// value passes, and so does null, because the switch does not match it.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Formule
                // < S20.G01.00.018 >  > < M00 > ou < T00 > ou < S00 > ou < S01 > ou < S02 >*
                // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'M00' et 'T00' et 'S00' et 'S01' et 'S02'
                // 1 : S20.G01.00.018
                // 2 : 'M00'
                // 3 : 'T00'
                // 4 : 'S00'
                // 5 : 'S01'
                // 6 : 'S02'
                bool regleOk = false;
                switch (valeur)
                {
                    case "M00":
                    case "T00":
                    case "S00":
                    case "S01":
                    case "S02":
                        regleOk = true;
                        break;
                    default:
                        break;
                }
                // Values outside the listed codes are not this check's concern, so they pass
                // whatever the criterion is.
                if (!regleOk)
                    return true;

                // Critère CaissesCongesIntemperiesBTP (TDSPRD) - Restitution des périodes de la DIRC CaissesReglement
                if (message == MessageDADSU_Cahier.CaissesCongesIntemperiesBTP)
                {
                    rubriqueErreur = CreateRubriqueErreur(rubrique);
                    return false;
                }

                return true;
            }

            #endregion Méthodes
        }

        /// <summary>
        /// CCH-13 Module pour saisie attestation employeur
        /// </summary>
        [Serializable]
        class CCH13 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 3; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH13(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// For the AttestationEmployeur criterion, the only accepted non-empty value is "EVE".
            /// An empty value and every other criterion pass.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Formule
                // < S20.G01.00.018 > > '' > < EVE >*
                // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'EVE'
                // 1 : S20.G01.00.018
                // 2 : 'EVE'
                if (string.IsNullOrEmpty(valeur))
                    return true;
                if (valeur == "EVE")
                    return true;

                // Critère AttestationEmployeur (AEMPRD) La SIRET du bénéficiaire est l’emetteur lui même (pour les employeurs qui émettent des attestations assimilés à des IRC avec périodicité EVE)
                if (message == MessageDADSU_Cahier.AttestationEmployeur)
                {
                    // This reports under the code of CCH-11 instead of the code derived from this
                    // control's own Indice.
                    string codeErreur = "S20.G01.00.018.CCH-11";
                    rubriqueErreur = CreateRubriqueErreur(rubrique, codeErreur, null, SxxBase.MessageEnumToString(message), "EVE");
                    return false;
                }

                return true;
            }

            #endregion Méthodes
        }

        /// <summary>
        /// CCH-14 Module cahier des charges Régularisation avec le code IP. Comparaison code période de la DADS THEORIQUE
        /// </summary>
        [Serializable]
        class CCH14 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 4; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH14(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// Applies only to the IP criterion. There the value must be A00, T01 to T04, or EVE.
            /// An empty value is not checked.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Formule
                // < IP > >'' > < A00 > ou < T01 > ou < T02 > ou < T03 > ou < T04 > ou < EVE >*
                // lvRubrique1.Valeur = IP --> lvLiteral1.Valeur = 'A00' et 'T01' et 'T02' et 'T03' et 'T04' et 'EVE'
                // 1 : 'IP'
                // 2 : 'A00'
                // 3 : 'T01'
                // 4 : 'T02'
                // 5 : 'T03'
                // 6 : 'T04'
                // 7 : 'EVE'

                if (string.IsNullOrEmpty(valeur))
                    return true;
                if (message != MessageDADSU_Cahier.IP)
                    return true;
                switch (valeur)
                {
                    case "A00":
                    case "T01":
                    case "T02":
                    case "T03":
                    case "T04":
                    case "EVE":
                        return true;
                    default:
                        // Critère IP (IPPRD) - La restitution des périodes de la créance IRC
                        rubriqueErreur = CreateRubriqueErreur(rubrique, CodeErreur, null, SxxBase.MessageEnumToString(message), "A00, T01, T02, T03, T04 et EVE");
                        return false;
                }
            }

            #endregion Méthodes
        }

        /// <summary>
        /// CCH-16 Module pour cadre trimestriel
        /// </summary>
        [Serializable]
        class CCH16 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 6; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH16(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// This is a cross-group check for the IP criterion. When this group uses a quarterly
            /// code, every other S20.G01.00 group under the same S10.G01.00 ancestor must have
            /// nature "08" and also a quarterly code. The first group that breaks this stops the
            /// loop with an error.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Formule
                // < S20.G01.00.018 > = < T01 > ou < T02 > ou < T03 > ou < T04 > et<br />
                // < S20.G01.00.004.001 > >'' < S20.G01.00.018 > <> < S20.G01.00.018 ><br />
                // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'T01' et 'T02' et 'T03' et 'T04' et lvLiteral2.Valeur = lvRubrique2.Valeur --> lvLiteral2.Valeur in ((lvLiteral1.Valeur))<br />
                // lvRubrique1.Valeur = S20.G01.00.004.001 --> lvLiteral1.Valeur = lvRubrique2.Valeur<br />
                // 1 : S20.G01.00.018<br />
                // 2 : 'T01'<br />
                // 3 : 'T02'<br />
                // 4 : 'T03'<br />
                // 5 : 'T04'<br />
                // 6 : S20.G01.00.004.001<br />
                // 7 : '08'<br />
                if (valeur == "T01" || valeur == "T02" || valeur == "T03" || valeur == "T04")
                    if (message == MessageDADSU_Cahier.IP)
                    {
                        // Without an S10.G01.00 ancestor there are no sibling groups to compare,
                        // so the check passes.
                        RubriqueGroupe age_Self = rubrique.FindAncetre("S10.G01.00");
                        if (age_Self != null)
                        {
                            foreach (RubriqueGroupe age_Desc in age_Self.FindGroupesDescendants("S20.G01.00", message, null, action))
                            {
                                // On ne test pas soi-même
                                if (age_Desc != rubrique.Parent)
                                {
                                    string natureEnr = age_Desc.FindValeurDonneeDescendant_AsString("S20.G01.00.004.001", message, rubrique, action);
                                    // The same item number is read from each sibling group, so the
                                    // same period code is compared across groups.
                                    string val_Desc = age_Desc.FindValeurDonneeDescendant_AsString(rubrique.Numero, message, rubrique, action);
                                    // One error covers two faults: a nature other than "08", and a
                                    // code that is not quarterly, including a missing one.
                                    if (natureEnr != "08" || (val_Desc != "T01" && val_Desc != "T02" && val_Desc != "T03" && val_Desc != "T04"))
                                    {
                                        // This reports under the code of CCH-14 instead of this
                                        // control's own code.
                                        string codeErreur = "S20.G01.00.018.CCH-14";
                                        rubriqueErreur = CreateRubriqueErreur(rubrique, codeErreur, null, SxxBase.MessageEnumToString(message), "T01, T02, T03 et T04");
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                return true;
            }

            #endregion Méthodes
        }

        /// <summary>
        /// CCH-17 Module pour cadre trimestriel  - Controle "EVE" existant deja pour rubrique S20.G01.00.004.001
        /// </summary>
        [Serializable]
        class CCH17 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 7; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH17(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// Works like CCH16, but for "EVE". When the criterion is IP and this group is "EVE",
            /// each sibling S20.G01.00 group must have nature "08" and the code "EVE".
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Formule
                // 0 = < S20.G01.00.018 > = < EVE > et<br />
                // < S20.G01.00.004.001 > >'' < S20.G01.00.018 > <> < S20.G01.00.018 ><br />
                // lvRubrique1.Valeur = S20.G01.00.018 --> lvLiteral1.Valeur = 'EVE' et lvLiteral2.Valeur = lvRubrique2.Valeur --> lvLiteral2.Valeur in ((lvLiteral1.Valeur))<br />
                // lvRubrique1.Valeur = S20.G01.00.004.001 --> lvLiteral1.Valeur = lvRubrique2.Valeur<br />
                // 1 : S20.G01.00.018<br />
                // 2 : 'EVE'<br />
                // 3 : S20.G01.00.004.001<br />
                // 4 : '08'<br />

                if (valeur != "EVE")
                    return true;
                if (message != MessageDADSU_Cahier.IP)
                    return true;

                RubriqueGroupe age_Self = rubrique.FindAncetre("S10.G01.00");
                if (age_Self == null) return true;
                foreach (RubriqueGroupe age_Desc in age_Self.FindGroupesDescendants("S20.G01.00", message, null, action))
                {
                    // On ne test pas soi-même
                    if (age_Desc != rubrique.Parent)
                    {
                        string natureEnr = age_Desc.FindValeurDonneeDescendant_AsString("S20.G01.00.004.001", message, rubrique, action);
                        string val_Desc = age_Desc.FindValeurDonneeDescendant_AsString(rubrique.Numero, message, rubrique, action);
                        if (natureEnr != "08" || val_Desc != "EVE")
                        {
                            rubriqueErreur = CreateRubriqueErreur(rubrique);
                            return false;
                        }
                    }
                }
                return true;
            }

            #endregion Méthodes
        }

        /// <summary>
        /// CCH-18 Module pour régularisation CHQ (code période des bordereaux réels)
        /// </summary>
        [Serializable]
        class CCH18 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 8; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH18(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// Applies only to the MSA criterion. A non-empty value must be T01 to T04. It reports
            /// under the code of CCH-14 with that list as the expected values.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                // Formule
                // < MSA > >'' < T01 > ou < T02 > ou < T03 > ou < T04 >*
                // lvRubrique1.Valeur = MSA --> lvLiteral1.Valeur = 'T01' et 'T02' et 'T03' et 'T04'
                // 1 : 'MSA'
                // 2 : 'T01'
                // 3 : 'T02'
                // 4 : 'T03'
                // 5 : 'T04'

                if (string.IsNullOrEmpty(valeur))
                    return true;
                if (message != MessageDADSU_Cahier.MSA)
                    return true;
                switch (valeur)
                {
                    case "T01":
                    case "T02":
                    case "T03":
                    case "T04":
                        return true;
                    default:
                        // Critère MSA - Entité Cas particulier de la MSA du Nord Est
                        string codeErreur = "S20.G01.00.018.CCH-14";
                        rubriqueErreur = CreateRubriqueErreur(rubrique, codeErreur, null, SxxBase.MessageEnumToString(message), "T01, T02, T03 et T04");
                        return false;
                }
            }

            #endregion Méthodes
        }

        #endregion Contrôles génériques
    }
    #endregion S20.G01.00.018 : Code période

    #region S20.G01.05.014.001 : N° SIRET
    [Serializable]
    public class S20_G01_05_014_001 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_05_014_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // CSL-11 N° SIRET

            // Code générique : CSL
            // Indice de contrôle : 11
            // Libellé : N° SIRET
            // Message : La valeur de la rubrique n'est pas valide

            // Rubrique(s) utilisées
            // 1 : S20.G01.05.014.001

            // Formule
            // FctVerifSiren( < S20.G01.05.014.001 > ) > 0*
            // FctVerifSiren( lvRubrique1.Valeur ) > 0
            // FctVerifSiren(lvRubrique1.Valeur) --> lvFct1.Valeur
            // 1 : S20.G01.05.014.001
            
            Controles.Add(new CSL11(this));

            // CSL-12 Contrôle de rubrique chaîne à '0'

            // Code générique : CSL
            // Indice de contrôle : 12
            // Libellé : Contrôle de rubrique chaîne à '0'
            // Message : La valeur de la rubrique ne peut pas être égale a zéro ou à blanc

            // Rubrique(s) utilisées
            // 1 : S20.G01.05.014.001

            // Formule
            // < S20.G01.05.014.001 > <> '0'
            // lvRubrique1.Valeur = S20.G01.05.014.001 --> lvLiteral1.Valeur = '0'
            // 1 : S20.G01.05.014.001
            // 2 : '0'
            
            Controles.Add(new CSL12(this));
        }

        #endregion Constructeur

        #region Contrôles généraux

        /// <summary>
        /// CSL-11 N° SIRET
        /// </summary>
        [Serializable]
        private class CSL11 : SxxControleSiren
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CSL; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 1; } }

            #endregion Propriétés

            #region Constructeur

            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur
        }

        /// <summary>
        /// CSL-12 Contrôle de rubrique chaîne à '0'
        /// </summary>
        [Serializable]
        private class CSL12 : SxxControleChaineAZero
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CSL; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 2; } }

            #endregion Propriétés

            #region Constructeur

            internal CSL12(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur
        }

        #endregion Contrôles généraux
    }
    #endregion S20.G01.05.014.001 : N° SIRET

    #region S20.G01.05.014.002 : Libellé de l'établissement secondaire
    [Serializable]
    public class S20_G01_05_014_002 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_05_014_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            //CCH-11 NIC
            // Module pour le contrôle du NIC

            // Code générique : CCH
            // Indice de contrôle : 11
            // Libellé : NIC
            // Message : (NIC) doit être égal à (SIRET)

            // Formule
            // substring(<S20.G01.05.014.002>,1,5) == substring(<S20.G01.05.014.001>,10,5)
            
            Controles.Add(new CCH11(this));

            //CSL-11 Contrôle de rubrique chaîne à '0'

            // Code générique : CSL
            // Indice de contrôle : 11
            // Libellé : Contrôle de rubrique chaîne à '0'
            // Message : La valeur de la rubrique ne peut pas être égale a zéro ou à blanc

            Controles.Add(new CSL11(this));
        }

        #endregion Constructeur

        #region Contrôles

        /// <summary>
        /// CCH-11 NIC
        /// </summary>
        [Serializable]
        class CCH11 : SxxControleNic
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 1; } }

            /// <summary>
            /// The base NIC control compares this item against the identifier held in this item.
            /// </summary>
            protected override string NumeroRubriqueSiren { get { return "S20.G01.05.014.001"; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur
        }

        /// <summary>
        /// CSL-11 Contrôle de rubrique chaîne à '0'
        /// </summary>
        [Serializable]
        class CSL11 : SxxControleChaineAZero
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CSL; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 1; } }

            #endregion Propriétés

            #region Constructeur

            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur
        }

        #endregion Contrôles
    }
    #endregion S20.G01.05.014.002 : Libellé de l'établissement secondaire

    #region S20.G01.05.016.001 : Eléments de calcul des cotisations Code nature
    [Serializable]
    public class S20_G01_05_016_001 : SxxDonnee
    {
        #region Constructeur

        public S20_G01_05_016_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G01.05.016.001 : Eléments de calcul des cotisations Code nature

    #region S20.G05.00.010 : Siren tiers de paiement
    [Serializable]
    public class S20_G05_00_010 : SxxDonnee
    {
        #region Constructeur

        public S20_G05_00_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            //CCH-11 NIC
            // SIRET examiné pour déterminer un NIC

            // Code générique : CCH
            // Indice de contrôle : 11
            // Libellé : NIC
            // Message : (NIC) doit être égal à (SIRET)

            // Formule
            // substring(<S20.G05.00.010>,1,5) = substring(<S20.G01.00.001>,10,5)
            
            Controles.Add(new CCH11(this));

            // CSL-11 Contrôle de rubrique chaîne à '0'

            // Code générique : CSL
            // Indice de contrôle : 11
            // Libellé : Contrôle de rubrique chaîne à '0'
            // Message : La valeur de la rubrique ne peut pas être égale a zéro ou à blanc

            // Rubrique(s) utilisées
            // 1 : S20.G05.00.010

            // Formule
            // < S20.G05.00.010 > <> '0'
            // lvRubrique1.Valeur = S20.G05.00.010 --> lvLiteral1.Valeur = '0'
            // 1 : S20.G05.00.010
            // 2 : '0'
            
            Controles.Add(new CSL11(this));
        }

        #endregion Constructeur

        #region Contrôles généraux

        /// <summary>
        /// CCH-11 NIC
        /// </summary>
        [Serializable]
        class CCH11 : SxxControleNic
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CCH; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 1; } }

            /// <summary>
            /// Unlike the establishment NIC check, the identifier is looked up in the S20.G01.00
            /// group, not next to this item.
            /// </summary>
            protected override string NumeroGroupeContientSiren { get { return "S20.G01.00"; } }

            protected override string NumeroRubriqueSiren { get { return "S20.G01.00.001"; } }

            #endregion Propriétés

            #region Constructeur

            internal CCH11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur
        }

        /// <summary>
        /// CSL-11 Contrôle de rubrique chaîne à '0'
        /// </summary>
        [Serializable]
        class CSL11 : SxxControleChaineAZero
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CSL; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 1; } }

            #endregion Propriétés

            #region Constructeur

            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur
        }

        #endregion Contrôles généraux
    }
    #endregion S20.G05.00.010 : Siren tiers de paiement

    #region S20.G05.00.011 : Libellé tiers de paiement
    [Serializable]
    public class S20_G05_00_011 : SxxDonnee
    {
        #region Constructeur

        public S20_G05_00_011(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.011 : Libellé tiers de paiement

    #region S20.G05.00.012.001 : Complément de point de remise
    [Serializable]
    public class S20_G05_00_012_001 : SxxDonneeAdresseComplement
    {
        #region Constructeur

        public S20_G05_00_012_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.001 : Complément de point de remise

    #region S20.G05.00.012.006 : Voie d'adresse
    [Serializable]
    public class S20_G05_00_012_006 : SxxDonneeAdresseVoie
    {
        #region Constructeur

        public S20_G05_00_012_006(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.006 : Voie d'adresse

    #region S20.G05.00.012.007 : Code INSEE commune
    [Serializable]
    public class S20_G05_00_012_007 : SxxDonneeAdresseInseeCommune
    {
        #region Constructeur

        public S20_G05_00_012_007(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.007 : Code INSEE commune

    #region S20.G05.00.012.009 : Service de distribution
    [Serializable]
    public class S20_G05_00_012_009 : SxxDonneeAdresseServiceDistribution
    {
        #region Constructeur

        public S20_G05_00_012_009(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.009 : Service de distribution

    #region S20.G05.00.012.010 : Code postal
    [Serializable]
    public class S20_G05_00_012_010 : SxxDonneeAdresseCodePostal
    {
        #region Constructeur

        public S20_G05_00_012_010(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.010 : Code postal

    #region S20.G05.00.012.012 : Localité
    [Serializable]
    public class S20_G05_00_012_012 : SxxDonneeAdresseLocalite
    {
        #region Constructeur

        public S20_G05_00_012_012(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.012 : Localité

    #region S20.G05.00.012.013 : Code pays
    [Serializable]
    public class S20_G05_00_012_013 : SxxDonneeAdresseCodePays
    {
        #region Constructeur

        public S20_G05_00_012_013(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.013 : Code pays

    #region S20.G05.00.012.016 : Code distribution étranger
    [Serializable]
    public class S20_G05_00_012_016 : SxxDonneeAdresseCodeDistributionEtranger
    {
        #region Constructeur

        public S20_G05_00_012_016(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.016 : Code distribution étranger

    #region S20.G05.00.012.017 : Identité destinataire
    [Serializable]
    public class S20_G05_00_012_017 : SxxDonneeAdresseIdentiteDestinataire
    {
        #region Constructeur

        public S20_G05_00_012_017(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G05.00.012.017 : Identité destinataire

    #region S20.G10.05.001 : Nature enregistrement
    [Serializable]
    public class S20_G10_05_001 : SxxDonnee
    {
        #region Constructeur

        public S20_G10_05_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G10.05.001 : Nature enregistrement

    #region S20.G10.05.002 : Total des montants en A
    [Serializable]
    public class S20_G10_05_002 : SxxDonnee
    {
        #region Constructeur

        public S20_G10_05_002(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G10.05.002 : Total des montants en A

    #region S20.G10.05.003 : Total des montants en A
    [Serializable]
    public class S20_G10_05_003 : SxxDonnee
    {
        #region Constructeur

        public S20_G10_05_003(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
        }

        #endregion Constructeur
    }
    #endregion S20.G10.05.003 : Total des montants en A

    #region S20.G10.10.001 : Zone réservée
    [Serializable]
    public class S20_G10_10_001 : SxxDonnee
    {
        #region Constructeur

        public S20_G10_10_001(SxxGroupe parent, XmlElement element)
            : base(parent, element)
        {
            // CSL-11 Contrôle chaîne de caractére

            // Code générique : CSL
            // Indice de contrôle : 11
            // Libellé : Contrôle chaîne de caractére
            // Message : La zone réservée est incorrecte

            // Rubrique(s) utilisées
            // 1 : S20.G10.10.001

            // Formule
            // ( < S20.G10.10.001 > = '' ) ou ( ( LENGTH(<S20.G10.10.001> ) = 15 ) et ( FctVerifChaineRegExp( < S20.G10.10.001 >, '[NRCE][0-9]{6}[AFMP].{3}[SQ].{3}$' ) > 0 ) et ( FctVerifDate( SUBSTR( < S20.G10.10.001 >, 2, 6 ) ) > 0 ) )* 
            
            Controles.Add(new CSL11(this));
        }

        #endregion Constructeur

        #region Contrôles

        /// <summary>
        /// CSL-11 Contrôle chaîne de caractére
        /// </summary>
        [Serializable]
        class CSL11 : SxxControleDonnee
        {
            #region Propriétés

            internal override ControleGenerique TypeControle
            {
                get { return ControleGenerique.CSL; }
            }

            internal override int Gravite { get { return 1; } }

            protected override int Indice { get { return 1; } }

            #endregion Propriétés

            #region Constructeur

            internal CSL11(SxxDonnee rubrique)
                : base(rubrique)
            {
            }

            #endregion Constructeur

            #region Méthodes

            /// <summary>
            /// Only values exactly 15 characters long are checked. Empty values and values of any
            /// other length pass without error.
            /// </summary>
            protected override bool Validation(string valeur, ref RubriqueErreur rubriqueErreur, RubriqueBase rubrique, MessageDADSU_Cahier message, SxxBase.Action action, bool pourEclatement)
            {
                if (!string.IsNullOrEmpty(valeur) && valeur.Length == 15)
                {
                    // The pattern has no start anchor, but the fixed length of 15 means a match
                    // must cover the whole value.
                    Regex re = new Regex(@"[NRCE][0-9]{6}[AFMP].{3}[SQ].{3}$");

                    if (!re.IsMatch(valeur))
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }

                    // On vérifie la date sur 6 chiffres, complétée du siècle "20" avant l'année
                    string str = valeur.Substring(1, 6);
                    str = str.Insert(4, "20");
                    DateTime? dt = DADSUDateHelper.StringToNullableDateTime(str);
                    // Digits that are not a real calendar date fail even when the pattern matched.
                    if (!dt.HasValue)
                    {
                        rubriqueErreur = CreateRubriqueErreur(rubrique);
                        return false;
                    }

                    return true;
                }

                return true;
            }

            #endregion Méthodes
        }

        #endregion Contrôles
    }
    #endregion S20.G10.10.001 : Zone réservée
}
