/*
 * Holds the shared layout numbers for COPLAT records: the fixed line length and, for each record
 * type, the index of every field. A record class passes one of these values as idChamp to
 * AjoutePropriete in its constructor, adding fields in the same order as the values, and its
 * accessors then read and write ListeProprietes with the same value. The value thus serves both as
 * the field's identifier, used by TrouvePropriete and ChangeProprieteUtilisee, and as its place in
 * the list. Every group that has a CodeEnregistrement entry gives it 0, matching the
 * three-character code field that the EnregBase constructor always adds first.
 */
namespace AlteTra.GenerationCOPLAT.Cahier
{
    /// <summary>
    /// EnregDUCSCst
    /// constantes associées aux valeurs d'index des champs des enregistrements
    /// de déclaration des flux COPLAT
    /// </summary>
    public static class EnregDUCSCst
    {
        #region Longueur de la ligne COPLAT
        /// <summary>
        /// The field lengths of a record must add up to this value. Initialise copies fields out of
        /// a line only when its length is exactly 255. AsString pads each alpha, numeric and unused
        /// field to its own length, so the line it builds is as long as the sum of those lengths.
        /// For example, Intervenant3 adds 3 characters for the code and 252 for the mail address,
        /// giving 255.
        /// </summary>
        public static short LongueurLigneCOPLAT = 255;
        #endregion

        #region Indexes des propriétés pour l'enregistrement renseignant l'intervenant déclarant (Intervenant_1)

        /// <summary>
        /// Index 0 is the record code added by the EnregBase constructor. Each following value is
        /// one more than the one before, so when a record adds its fields in this order, each
        /// field's identifier equals its position in ListeProprietes.
        /// </summary>
        public static short Intervenant1_CodeEnregistrement = 0;
        public static short Intervenant1_QualifiantIntervenant = 1;
        public static short Intervenant1_IdentificationIntervenant = 2;
        /// <summary>
        /// Fillers get an index like any other field, because they are real entries in the list;
        /// without them, every later index would stop matching its position.
        /// </summary>
        public static short Intervenant1_Filler1 = 3;
        public static short Intervenant1_Nom1 = 4;
        public static short Intervenant1_Nom2 = 5;
        public static short Intervenant1_Adresse1 = 6;
        public static short Intervenant1_Adresse2 = 7;
        public static short Intervenant1_Localite = 8;
        public static short Intervenant1_CodePostal = 9;
        /// <summary>
        /// This is the last of the eleven entries in this group, so the record's final field is a
        /// filler.
        /// </summary>
        public static short Intervenant1_Filler2 = 10;

        #endregion

        #region  Indexes des propriétés pour l'enregistrement Contact (Intervenant_2)

        /// <summary>
        /// The contact record uses indexes 0 to 8, with a single filler at the end after the
        /// telephone, fax and four reference numbers.
        /// </summary>
        public static short Intervenant2_CodeEnregistrement = 0;
        public static short Intervenant2_ServiceCollaborateur = 1;
        public static short Intervenant2_NumeroTelephone = 2;
        public static short Intervenant2_NumeroFax = 3;
        public static short Intervenant2_NumeroReference1 = 4;
        public static short Intervenant2_NumeroReference2 = 5;
        public static short Intervenant2_NumeroReference3 = 6;
        public static short Intervenant2_NumeroReference4 = 7;
        /// <summary>
        /// As the last entry, this filler has to be the last field the record adds.
        /// </summary>
        public static short Intervenant2_Filler = 8;
        #endregion

        #region  Indexes des propriétés pour l'enregistrement Adresse Mel (Intervenant_3)

        /// <summary>
        /// This group has only two entries: the code and the mail address. Intervenant3 adds the
        /// address with length 252, so it fills the rest of the 255-character line.
        /// </summary>
        public static short Intervenant3_CodeEnregistrement = 0;
        public static short Intervenant3_AdresseMelIntervenant = 1;

        #endregion

        #region Indexes des propriétés pour l'enregistrement données statistiques (Intervenant_4)

        /// <summary>
        /// EN4Unite adds these nineteen fields in this order: the code, sixteen quantities of 15
        /// characters each, a 2-character qualifier and a 10-character filler. That gives 3 + 16 ×
        /// 15 + 2 + 10 = 255.
        /// </summary>
        public static short Intervenant4_CodeEnregistrement = 0;
        public static short Intervenant4_Quantite1 = 1;
        public static short Intervenant4_Quantite2 = 2;
        public static short Intervenant4_Quantite3 = 3;
        public static short Intervenant4_Quantite4 = 4;
        public static short Intervenant4_Quantite5 = 5;
        public static short Intervenant4_Quantite6 = 6;
        public static short Intervenant4_Quantite7 = 7;
        public static short Intervenant4_Quantite8 = 8;
        public static short Intervenant4_Quantite9 = 9;
        public static short Intervenant4_Quantite10 = 10;
        public static short Intervenant4_Quantite11 = 11;
        public static short Intervenant4_Quantite12 = 12;
        public static short Intervenant4_Quantite13 = 13;
        public static short Intervenant4_Quantite14 = 14;
        public static short Intervenant4_Quantite15 = 15;
        public static short Intervenant4_Quantite16 = 16;
        /// <summary>
        /// Index 17 is the eighteenth field in the list, after the code and the sixteen quantities.
        /// It starts at character 3 + 16 × 15 = 243.
        /// </summary>
        public static short Intervenant4_QualifiantEffectifs = 17;
        public static short Intervenant4_Filler1 = 18;

        #endregion

        #region Indexes des propriétés pour l'enregistrement Cotisations (Cotisation)

        /// <summary>
        /// The contribution record runs from 0 to 21. Three fillers sit at 11, 14 and 21, so the
        /// second amount and the quantities and references after it keep indexes that equal their
        /// positions.
        /// </summary>
        public static short Cotisation_CodeEnregistrement = 0;
        public static short Cotisation_QualifiantLigneCotisation = 1;
        public static short Cotisation_TypeCotisation = 2;
        public static short Cotisation_QualifiantInstruction = 3;
        public static short Cotisation_InstructionCodee = 4;
        public static short Cotisation_NumeroLigne = 5;
        public static short Cotisation_DatePeriodeReferenceCotisation = 6;
        public static short Cotisation_QualifiantFormatDatePeriode = 7;
        public static short Cotisation_PourcentageCotisation = 8;
        public static short Cotisation_QualifiantMontant = 9;
        public static short Cotisation_Montant = 10;
        public static short Cotisation_Filler1 = 11;
        /// <summary>
        /// A second qualifier and amount pair follows the first filler, so it gets its own indexes
        /// at 12 and 13.
        /// </summary>
        public static short Cotisation_QualifiantMontant2 = 12;
        public static short Cotisation_Montant2 = 13;
        public static short Cotisation_Filler2 = 14;
        public static short Cotisation_QuantiteAssociee1 = 15;
        public static short Cotisation_QuantiteAssociee2 = 16;
        public static short Cotisation_QualifiantReference1 = 17;
        public static short Cotisation_NumeroReference1 = 18;
        public static short Cotisation_QualifiantReference2 = 19;
        public static short Cotisation_NumeroReference2 = 20;
        public static short Cotisation_Filler3 = 21;

        #endregion

        #region Indexes des propriétés pour l'enregistrement Déclaration et/ou Bordereau

        /// <summary>
        /// The declaration header uses indexes 0 to 23, ending with a single filler after the
        /// sequence number.
        /// </summary>
        public static short Declaration_CodeEnregistrement = 0;
        public static short Declaration_IdEmetteur = 1;
        public static short Declaration_QualifIdEmetteur = 2;
        public static short Declaration_IdRecepteur = 3;
        public static short Declaration_QualifIdRecepteur = 4;
        public static short Declaration_DatePreparation = 5;
        public static short Declaration_HeurePreparation = 6;
        public static short Declaration_IndicateurEssai = 7;
        public static short Declaration_IdMessage = 8;
        public static short Declaration_StatutUNSMCopaym = 9;
        public static short Declaration_NoVersionCopaym = 10;
        public static short Declaration_TypeDeclaration = 11;
        public static short Declaration_ReferenceDeclaration = 12;
        public static short Declaration_TypeReponse = 13;
        public static short Declaration_TypeBordereau = 14;
        public static short Declaration_NoVersionCOPLAT = 15;
        public static short Declaration_NoEditionCOPLAT = 16;
        public static short Declaration_ReferenceCommuneEchange = 17;
        public static short Declaration_NomLogicielGeneration = 18;
        public static short Declaration_EditeurLogiciel = 19;
        public static short Declaration_VersionLogiciel = 20;
        public static short Declaration_IndicateurDUCSRegul = 21;
        public static short Declaration_NumeroOrdre = 22;
        public static short Declaration_Filler1 = 23;

        #endregion

        #region Indexes des propriétés pour l'enregistrement Unité de paie mensualisée

        /// <summary>
        /// No entry in this group is 0; the values start at 1, one past the slot the EnregBase
        /// constructor takes with the code field.
        /// </summary>
        public static short Unite3_DatePeriode1 = 1;
        public static short Unite3_QualifiantFormatDatePeriode1 = 2;
        public static short Unite3_Montant1 = 3;
        public static short Unite3_QualifiantFormatMontant1 = 4;
        public static short Unite3_Montant2 = 5;
        public static short Unite3_QualifiantFormatMontant2 = 6;
        public static short Unite3_Montant3 = 7;
        public static short Unite3_QualifiantFormatMontant3 = 8;
        /// <summary>
        /// A period qualifier separates the three amount pairs from the second period and the
        /// fourth amount, which continue at 10.
        /// </summary>
        public static short Unite3_QualifiantTypeDatePeriode = 9;
        public static short Unite3_DatePeriode2 = 10;
        public static short Unite3_QualifiantFormatDatePeriode2 = 11;
        public static short Unite3_Montant4 = 12;
        public static short Unite3_QualifiantFormatMontant4 = 13;
        public static short Unite3_Filler1 = 14;
        #endregion

        #region  Indexes des propriétés pour l'enregistrement FIN_ENVOI
        /// <summary>
        /// The end-of-send record has only three entries: the code, the total number of
        /// declarations and a filler.
        /// </summary>
        public static short FinEnvoi_CodeEnregistrement = 0;
        public static short FinEnvoi_NombreTotalDeclaration = 1;
        public static short FinEnvoi_Filler1 = 2;
        #endregion

        #region Indexes des propriétés pour l'enregistrement Informations Générales Déclaration
        /// <summary>
        /// This group ends at 16 and lists no filler entry, unlike most other groups here.
        /// </summary>
        public static short InfoGeneDecl_CodeEnregistrement = 0;
        public static short InfoGeneDecl_PeriodeReference = 1;
        public static short InfoGeneDecl_QualifiantFormatPeriode = 2;
        public static short InfoGeneDecl_Periode2 = 3;
        public static short InfoGeneDecl_QualifiantFormatPeriode2 = 4;
        public static short InfoGeneDecl_EffectifGlobalEntrepriseDeclarante = 5;
        public static short InfoGeneDecl_CodeStatutJuridique = 6;
        public static short InfoGeneDecl_Montant1 = 7;
        public static short InfoGeneDecl_Qualifiant1 = 8;
        public static short InfoGeneDecl_Montant2 = 9;
        public static short InfoGeneDecl_Qualifiant2 = 10;
        public static short InfoGeneDecl_Montant3 = 11;
        public static short InfoGeneDecl_Qualifiant3 = 12;
        public static short InfoGeneDecl_NbreLignesTotales = 13;
        public static short InfoGeneDecl_Authentification = 14;
        public static short InfoGeneDecl_CodeDeviseDeclaration = 15;
        public static short InfoGeneDecl_EffectifMoyenEntrepriseDeclarante = 16;
        #endregion

        #region  Indexes des propriétés pour l'enregistrement du Paiement
        /// <summary>
        /// The payment record uses indexes 0 to 18. The bank and branch codes each come with a
        /// qualifier and an agency entry, at 4 to 6 and 7 to 9.
        /// </summary>
        public static short Paiement_CodeEnregistrement = 0;
        public static short Paiement_ModePaiement = 1;
        public static short Paiement_QualifiantCompteBancaire = 2;
        public static short Paiement_RIBNumeroCompteCle = 3;
        public static short Paiement_CodeBanque = 4;
        public static short Paiement_QualifiantCodesBanques = 5;
        public static short Paiement_AgenceMaintenanceCodesBanques = 6;
        public static short Paiement_CodeGuichet = 7;
        public static short Paiement_QualifiantCodesGuichet = 8;
        public static short Paiement_AgenceMaintenanceCodesGuichets = 9;
        public static short Paiement_Montant = 10;
        public static short Paiement_CodeDevise = 11;
        public static short Paiement_TypeReference = 12;
        public static short Paiement_ReferenceRapprochement = 13;
        public static short Paiement_TypeDateAssocieePaiement = 14;
        public static short Paiement_DateAssocieePaiement = 15;
        public static short Paiement_TitulaireComptePayeur = 16;
        public static short Paiement_QualifiantFormatDate = 17;
        public static short Paiement_Filler1 = 18;
        #endregion
        
        #region Indexes des propriétés pour l'enregistrement des frais de transport
        /// <summary>
        /// After the place identifier, the pattern rate, amount, qualifier repeats three times, at
        /// 2 to 4, 5 to 7 and 8 to 10, and a filler closes the record at 11.
        /// </summary>
        public static short Transport_CodeEnregistrement     = 0;
        public static short Transport_IdentificationLieu     = 1;
        public static short Transport_Taux1                  = 2;
        public static short Transport_Montant1               = 3;
        public static short Transport_QualifiantMontant1     = 4;
        public static short Transport_Taux2                  = 5;
        public static short Transport_Montant2               = 6;
        public static short Transport_QualifiantMontant2     = 7;
        public static short Transport_Taux3                  = 8;
        public static short Transport_Montant3               = 9;
        public static short Transport_QualifiantMontant3     = 10;
        public static short Transport_Filler1                = 11;
        #endregion
    }

}
