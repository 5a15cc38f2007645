namespace Eai.Services.Declarations.Desktop {
    using System;

    /// <summary>
    /// The class only exposes static lookups. The internal constructor keeps code outside this
    /// assembly from creating instances, while EdiDesktopStrings in the same assembly can still
    /// derive from it.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class EdiDesktopStringsBase {
        
        /// <summary>
        /// This field is created once, on the first read of ResourceManager, and is then reused for
        /// every lookup. It stays null until that first read.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// This object is used only as the lock for creating resourceMan. It is created lazily
        /// through InternalSyncObject, so it must never be read directly while it may still be
        /// null.
        /// </summary>
        private static object _internalSyncObject;
        
        /// <summary>
        /// When this is null, every GetString call below passes null, and ResourceManager then
        /// resolves strings against the calling thread's CurrentUICulture at the moment of each
        /// lookup.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EdiDesktopStringsBase() {
        }
        
        /// <summary>
        /// This property returns the single lock object shared by all threads. If two threads race
        /// past the null check, both allocate an object, but CompareExchange installs only the
        /// first. Both then return that stored instance, so every caller locks on the same object.
        /// </summary>
        public static object InternalSyncObject {
            get {
                if ((object.ReferenceEquals(_internalSyncObject, null))) {
                    object newobj = new global::System.Object();
                    // CompareExchange writes newobj only if the field is still null. A losing
                    // thread's newobj is simply discarded. Without it, two threads could lock on
                    // different objects and both create a ResourceManager.
                    global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, newobj, null);
                }
                // This reads the field again rather than returning newobj, so a thread that lost
                // the race still returns the winner's object.
                return _internalSyncObject;
            }
        }
        
        /// <summary>
        /// This is the single shared lookup used by every string property below. It is created on
        /// first use with double-checked locking. After that, reads skip the lock entirely because
        /// the outer null test fails.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // This first test is done without the lock so that the common case, where the
                // manager already exists, costs no synchronisation.
                if ((object.ReferenceEquals(resourceMan, null))) {
                    // From here until the matching Exit in finally, only one thread at a time can
                    // create the manager.
                    global::System.Threading.Monitor.Enter(InternalSyncObject);
                    try {
                        // This second test is needed because another thread may have created the
                        // manager while this one waited for the lock. Without it, a second
                        // instance would replace the first.
                        if ((object.ReferenceEquals(resourceMan, null))) {
                            // The base name must match the manifest name of the embedded
                            // resources: namespace plus class name. If the namespace or class is
                            // renamed without renaming the resources, the first GetString throws
                            // MissingManifestResourceException. The lookup uses this type's
                            // assembly, even when it is reached through the derived
                            // EdiDesktopStrings.
                            global::System.Threading.Interlocked.Exchange(ref resourceMan, new global::System.Resources.ResourceManager("Eai.Services.Declarations.Desktop.EdiDesktopStringsBase", typeof(Eai.Services.Declarations.Desktop.EdiDesktopStringsBase).Assembly));
                        }
                    }
                    finally {
                        // The lock is released in finally, so an exception thrown by the
                        // ResourceManager constructor cannot leave later callers blocked forever.
                        global::System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }
                // After the first successful creation, this value never changes for the life of
                // the process.
                return resourceMan;
            }
        }
        
        /// <summary>
        /// This culture override applies to every property below. Setting it changes the language
        /// for all threads at once, because the field is static. Setting it to null returns to each
        /// thread's CurrentUICulture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // No check is made here. Any CultureInfo, including null, is accepted, and it
                // takes effect on the next lookup.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AED.
        /// </summary>
        public static string AedText {
            get {
                // Each getter fetches the string anew on every call and does not cache it.
                // GetString returns null when the key exists in no culture's resources, so the key
                // text must match the resource name exactly, including case.
                return ResourceManager.GetString("AedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affacturage.
        /// </summary>
        public static string AffacturageText {
            get {
                return ResourceManager.GetString("AffacturageText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Agenda EDI.
        /// </summary>
        public static string AgendaBarTitle {
            get {
                return ResourceManager.GetString("AgendaBarTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;application n&apos;autorise pas ce profil utilisateur, vous reviendrez à la page de connexion..
        /// </summary>
        public static string ApplicationWrong {
            get {
                return ResourceManager.GetString("ApplicationWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Archivage des déclarations EDI.
        /// </summary>
        public static string ArchiveBarTitle {
            get {
                return ResourceManager.GetString("ArchiveBarTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les déclarations suivantes ne seront pas archivées car leur date de création est postérieure à la date du jour ({0}).
        ///
        ///Voulez-vous forcer l&apos;archivage de ces déclarations ?.
        /// </summary>
        public static string ArchiveDeclarationMessage {
            get {
                // The stored text holds a {0} placeholder. Callers should go through
                // EdiDesktopStrings.ArchiveDeclarationMessage, which fills it. Reading this
                // property directly returns the literal "{0}".
                return ResourceManager.GetString("ArchiveDeclarationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarde sur disque.
        /// </summary>
        public static string BackupOnDiskFailureTitle {
            get {
                return ResourceManager.GetString("BackupOnDiskFailureTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bilan des déclarations EDI.
        /// </summary>
        public static string BilanTitleBar {
            get {
                return ResourceManager.GetString("BilanTitleBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cartes.
        /// </summary>
        public static string CardViewLabel {
            get {
                return ResourceManager.GetString("CardViewLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DADS.
        /// </summary>
        public static string DadsText {
            get {
                return ResourceManager.GetString("DadsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DADSU - Assurance.
        /// </summary>
        public static string Dadsu_AssurText {
            get {
                return ResourceManager.GetString("Dadsu_AssurText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La suppresion de cette déclaration est impossible.
        ///.
        /// </summary>
        public static string DeclarationDeleteRefused {
            get {
                // The stored text ends with a line break before the final period, so a message box
                // will show an extra line.
                return ResourceManager.GetString("DeclarationDeleteRefused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Elle sera définitivement supprimée dès le rapatriement de la confrontation de vos identifiants..
        /// </summary>
        public static string DeclarationDeleteRequest {
            get {
                return ResourceManager.GetString("DeclarationDeleteRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confirmation.
        /// </summary>
        public static string DeclarationDeleteTitle {
            get {
                return ResourceManager.GetString("DeclarationDeleteTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention : Vous avez coché la case &quot;Total&quot; alors que les données chargées ne sont pas complètes..
        /// </summary>
        public static string DeclarationErrorChecksumMessage {
            get {
                return ResourceManager.GetString("DeclarationErrorChecksumMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commentaire de l&apos;annul ou la nullité.
        /// </summary>
        public static string DeclarationFilterComment {
            get {
                return ResourceManager.GetString("DeclarationFilterComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de création.
        /// </summary>
        public static string DeclarationFilterDateCreate {
            get {
                return ResourceManager.GetString("DeclarationFilterDateCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de dernière modification.
        /// </summary>
        public static string DeclarationFilterDateLastModif {
            get {
                return ResourceManager.GetString("DeclarationFilterDateLastModif", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Statut de la dernière opération.
        /// </summary>
        public static string DeclarationFilterDeclaration {
            get {
                return ResourceManager.GetString("DeclarationFilterDeclaration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description.
        /// </summary>
        public static string DeclarationFilterDescription {
            get {
                return ResourceManager.GetString("DeclarationFilterDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non.
        /// </summary>
        public static string DeclarationFilterFalse {
            get {
                return ResourceManager.GetString("DeclarationFilterFalse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Etat Final.
        /// </summary>
        public static string DeclarationFilterFinalStatus {
            get {
                return ResourceManager.GetString("DeclarationFilterFinalStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identificateur du compte.
        /// </summary>
        public static string DeclarationFilterIdentification {
            get {
                return ResourceManager.GetString("DeclarationFilterIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse e-mail de notification.
        /// </summary>
        public static string DeclarationFilterNotificationEMail {
            get {
                return ResourceManager.GetString("DeclarationFilterNotificationEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Origine.
        /// </summary>
        public static string DeclarationFilterOrigine {
            get {
                return ResourceManager.GetString("DeclarationFilterOrigine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Statut.
        /// </summary>
        public static string DeclarationFilterStatus {
            get {
                return ResourceManager.GetString("DeclarationFilterStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à N° identifiant ou N° fictif de l&apos;établissement.
        /// </summary>
        public static string DeclarationFilterTaxDebtorId {
            get {
                return ResourceManager.GetString("DeclarationFilterTaxDebtorId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom de l&apos;établissement redevable.
        /// </summary>
        public static string DeclarationFilterTaxDebtorName {
            get {
                return ResourceManager.GetString("DeclarationFilterTaxDebtorName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Oui.
        /// </summary>
        public static string DeclarationFilterTrue {
            get {
                return ResourceManager.GetString("DeclarationFilterTrue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        public static string DeclarationFilterType {
            get {
                return ResourceManager.GetString("DeclarationFilterType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déclarations [0 éléments].
        /// </summary>
        public static string DeclarationLabel {
            get {
                // The item count "[0 éléments]" is fixed text, not a {0} placeholder. Any real
                // count has to be substituted by the caller in some other way.
                return ResourceManager.GetString("DeclarationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune déclaration ne correspond au document demandé dans le fichier EDI (Numéro normalisé {0}).
        ///.
        /// </summary>
        public static string DeclarationNotFound {
            get {
                // The text contains {0}. Use EdiDesktopStrings.DeclarationNotFound to insert the
                // standardised number.
                return ResourceManager.GetString("DeclarationNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Accusé réception de dépôt des déclarations EDI.
        /// </summary>
        public static string DeclarationPrintHeader {
            get {
                return ResourceManager.GetString("DeclarationPrintHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Restauration .
        /// </summary>
        public static string DeclarationRestoreError {
            get {
                return ResourceManager.GetString("DeclarationRestoreError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun fichier trouvé.
        /// </summary>
        internal static string DeclarationRestoreFileError {
            get {
                return ResourceManager.GetString("DeclarationRestoreFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} déclarations at été chargées avec succés..
        /// </summary>
        public static string DeclarationRestoreOk {
            get {
                // The text contains {0} for the number of declarations loaded. It is filled by
                // EdiDesktopStrings.DeclarationRestoreOk.
                return ResourceManager.GetString("DeclarationRestoreOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Restauration de sauvegarde.
        /// </summary>
        public static string DeclarationRestoreTitle {
            get {
                return ResourceManager.GetString("DeclarationRestoreTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Traitement des déclarations EDI.
        /// </summary>
        public static string DeclarationSentTitle {
            get {
                return ResourceManager.GetString("DeclarationSentTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déclarations.
        /// </summary>
        public static string DeclarationTitle {
            get {
                return ResourceManager.GetString("DeclarationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les déclarations DUCS associées aux déclarations suivantes : {0} vont également être supprimées. Cette opération est irréversible.Voulez-vous continuer ?.
        /// </summary>
        public static string DeleteDeclarationDucsMessage {
            get {
                // The text contains {0}. It is filled by
                // EdiDesktopStrings.DeleteDeclarationDucsMessage.
                return ResourceManager.GetString("DeleteDeclarationDucsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette opération est irréversible. Voulez-vous vraiment supprimer {0} déclaration(s) ?.
        /// </summary>
        public static string DeleteDeclarationMessage {
            get {
                // The text contains {0} for the number of declarations to delete. For example, a
                // value of 3 gives "... supprimer 3 déclaration(s) ?".
                return ResourceManager.GetString("DeleteDeclarationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DUCS.
        /// </summary>
        public static string DucsText {
            get {
                return ResourceManager.GetString("DucsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DUE.
        /// </summary>
        public static string DueText {
            get {
                return ResourceManager.GetString("DueText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette adresse e-mail est déjà saisie.
        /// </summary>
        public static string EmailAlreadyExists {
            get {
                return ResourceManager.GetString("EmailAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez au moins saisir une adresse e-mail.
        /// </summary>
        public static string EmailMandatory {
            get {
                return ResourceManager.GetString("EmailMandatory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La protocole actif avec la 3519 et la 3310 ou la 3514.
        /// </summary>
        internal static string Err3519Without3310or3514 {
            get {
                return ResourceManager.GetString("Err3519Without3310or3514", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur lors de l&apos;exportation CSV (Impossible de créer plus de 20 fichiers CSV).
        /// </summary>
        public static string ErrorExportCSVMultiFile {
            get {
                return ResourceManager.GetString("ErrorExportCSVMultiFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le ficher a été généré dans le mode indirect. La confrontation de ce fichier ne peut pas se faire depuis la version de bureau..
        /// </summary>
        public static string ErrorImportToIndirect {
            get {
                return ResourceManager.GetString("ErrorImportToIndirect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exportation des données.
        /// </summary>
        public static string ExportEdiFileDialogTitle {
            get {
                return ResourceManager.GetString("ExportEdiFileDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le fichier issu de l&apos;importation contient un nombre de déclarations et/ou DUCS supérieur à la limite maximale : 999 déclarations et 999 DUCS. Veuillez importer à nouveau ce fichier en modifiant les valeurs dans le paramétrage de l&apos;application..
        /// </summary>
        public static string FichierImportAltere {
            get {
                // The limits of 999 declarations and 999 DUCS appear only in this text. Nothing in
                // this class enforces them.
                return ResourceManager.GetString("FichierImportAltere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Champs de regroupement.
        /// </summary>
        public static string FieldChooserTitle {
            get {
                return ResourceManager.GetString("FieldChooserTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Restituer le regroupement.
        /// </summary>
        public static string GroupByThisFieldText {
            get {
                return ResourceManager.GetString("GroupByThisFieldText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à AED.
        /// </summary>
        public static string IconAedLabel {
            get {
                // IconAedLabel and AedText currently hold the same text but are separate keys.
                // Translating one does not change the other.
                return ResourceManager.GetString("IconAedLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affacturage.
        /// </summary>
        public static string IconAffacturageLabel {
            get {
                return ResourceManager.GetString("IconAffacturageLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Agenda.
        /// </summary>
        public static string IconAgendaLabel {
            get {
                return ResourceManager.GetString("IconAgendaLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous.
        /// </summary>
        public static string IconAllLabel {
            get {
                return ResourceManager.GetString("IconAllLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DADS.
        /// </summary>
        public static string IconDadsLabel {
            get {
                return ResourceManager.GetString("IconDadsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DADSU.
        /// </summary>
        public static string IconDadsu_AssurLabel {
            get {
                return ResourceManager.GetString("IconDadsu_AssurLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DNA.
        /// </summary>
        public static string IconDnaLabel {
            get {
                return ResourceManager.GetString("IconDnaLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DUCS.
        /// </summary>
        public static string IconDucsLabel {
            get {
                return ResourceManager.GetString("IconDucsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DUE.
        /// </summary>
        public static string IconDueLabel {
            get {
                return ResourceManager.GetString("IconDueLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inscription IJSS.
        /// </summary>
        internal static string IconIjssInscriptionLabel {
            get {
                return ResourceManager.GetString("IconIjssInscriptionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IJSS.
        /// </summary>
        public static string IconIjssLabel {
            get {
                return ResourceManager.GetString("IconIjssLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Requête EDI.
        /// </summary>
        public static string IconEdiRequeteLabel {
            get {
                return ResourceManager.GetString("IconEdiRequeteLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paiement.
        /// </summary>
        public static string IconPaiementLabel {
            get {
                return ResourceManager.GetString("IconPaiementLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RIB.
        /// </summary>
        internal static string IconRibLabel {
            get {
                return ResourceManager.GetString("IconRibLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TDFC.
        /// </summary>
        public static string IconTdfcLabel {
            get {
                return ResourceManager.GetString("IconTdfcLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TVA.
        /// </summary>
        public static string IconTvaLabel {
            get {
                return ResourceManager.GetString("IconTvaLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inscription IJSS.
        /// </summary>
        public static string IjssInscriptionText {
            get {
                return ResourceManager.GetString("IjssInscriptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à IJSS.
        /// </summary>
        public static string IjssText {
            get {
                return ResourceManager.GetString("IjssText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La restauration n&apos;a pas pu s&apos;effectuer correctement.
        /// </summary>
        public static string ImportBackupFailure {
            get {
                return ResourceManager.GetString("ImportBackupFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Import de la sauvegarde.
        /// </summary>
        public static string ImportBackupTitle {
            get {
                return ResourceManager.GetString("ImportBackupTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importation d&apos;un fichier de DADS.
        /// </summary>
        public static string ImportDadsFile {
            get {
                return ResourceManager.GetString("ImportDadsFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous allez importer un fichier de DADS spécifique à la déclaration des charges sociales des salariés.
        ///Les données concernées par l&apos;importation seront alors stockées dans votre module de dépôt au format de télétransmission EDI..
        /// </summary>
        public static string ImportDADSFileDescription {
            get {
                return ResourceManager.GetString("ImportDADSFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Problème d&apos;importation, le fichier : {0} est déjà à jour !.
        /// </summary>
        public static string ImportMultiDeclaMultiLoginError {
            get {
                return ResourceManager.GetString("ImportMultiDeclaMultiLoginError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Importation d&apos;un dépôt TDFC.
        /// </summary>
        public static string ImportTdfcFile {
            get {
                return ResourceManager.GetString("ImportTdfcFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ce fichier va être importé. Les données concernées par l&apos;importation seront donc stockées dans votre module de dépôt au format de télétransmission EDI ; ces données correspondent à une déclaration valorisée des dépenses au titre de la formation professionnelle continue, à l&apos;apprentissage et aux sections d&apos;apprentissage..
        /// </summary>
        public static string ImportTDFCFileDescription {
            get {
                return ResourceManager.GetString("ImportTDFCFileDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La date de déclaration est antérieure à la date de dernière dépense..
        /// </summary>
        public static string InvalidDeclarationDateMessage {
            get {
                return ResourceManager.GetString("InvalidDeclarationDateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de déclaration invalide.
        /// </summary>
        public static string InvalidDeclarationDateTitle {
            get {
                return ResourceManager.GetString("InvalidDeclarationDateTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;adresse e-mail &quot;{0}&quot; n&apos;est pas valide, le destinataire ne recevra pas les messages d&apos;information..
        /// </summary>
        public static string InvalidEmail {
            get {
                // The text contains {0}, and the address is shown inside quotes. This class has no
                // formatting wrapper for it, so callers must call string.Format themselves.
                return ResourceManager.GetString("InvalidEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse e-mail invalide.
        /// </summary>
        public static string InvalidEmailTitle {
            get {
                return ResourceManager.GetString("InvalidEmailTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le redevable est vide..
        /// </summary>
        public static string InvalidTaxDebtorMessage {
            get {
                return ResourceManager.GetString("InvalidTaxDebtorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer également les DUCS associées aux déclarations sélectionnées.
        /// </summary>
        public static string LabelCheckBoxSuppressionDucs {
            get {
                return ResourceManager.GetString("LabelCheckBoxSuppressionDucs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer les déclarations sélectionnées.
        /// </summary>
        public static string LabelSuppresionDucs {
            get {
                return ResourceManager.GetString("LabelSuppresionDucs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à * Champs obligatoires.
        /// </summary>
        public static string MandatoryDescription {
            get {
                return ResourceManager.GetString("MandatoryDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Des informations obligatoires sont manquantes..
        /// </summary>
        public static string MandatoryFields {
            get {
                return ResourceManager.GetString("MandatoryFields", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le fichier est protégé, Un mot de passe est requis pour être chargé.
        /// </summary>
        public static string MandatoryPassWordOnRestore {
            get {
                return ResourceManager.GetString("MandatoryPassWordOnRestore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous ne pouvez saisir plus de 2 e-mails..
        /// </summary>
        public static string MaximunEmailNumberError {
            get {
                // The limit of 2 e-mails is only stated in this text. Nothing in this class
                // enforces it.
                return ResourceManager.GetString("MaximunEmailNumberError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le paiement ne peut avoir la type d&apos;autorisation &quot;SANS SIGNATURE&quot;. Veuillez modifier le type de l&apos;autorisation du paiement..
        /// </summary>
        public static string NonConformantAuthorization {
            get {
                return ResourceManager.GetString("NonConformantAuthorization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Arrêter la restitution du regroupement.
        /// </summary>
        public static string NotGroupByThisFieldText {
            get {
                return ResourceManager.GetString("NotGroupByThisFieldText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Restauration de la sauvegarde.
        /// </summary>
        public static string OpenFileBackupDialogTitle {
            get {
                return ResourceManager.GetString("OpenFileBackupDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouverture d&apos;un fichier EDI.
        /// </summary>
        public static string OpenFileEDIDialogTitle {
            get {
                return ResourceManager.GetString("OpenFileEDIDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;ouverture de la déclaration requiert la fermeture de votre navigateur.
        ///Cliquez sur OK lorsque celui ci aura été fermé..
        /// </summary>
        public static string OpenNavigatorMessage {
            get {
                return ResourceManager.GetString("OpenNavigatorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paiement.
        /// </summary>
        public static string PaiementText {
            get {
                return ResourceManager.GetString("PaiementText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez obligatoirement fournir un mot de passe pour restaurer votre base EDI après l&apos;avoir exportée. Si vous avez oublié votre mot de passe, veuillez contacter votre fournisseur. .
        /// </summary>
        public static string PasswordError {
            get {
                return ResourceManager.GetString("PasswordError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur a eu lieu lors de l&apos;impression du Bilan.
        /// </summary>
        public static string PrintFailure {
            get {
                return ResourceManager.GetString("PrintFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impression du Bilan.
        /// </summary>
        public static string PrintTitle {
            get {
                return ResourceManager.GetString("PrintTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Plusieurs liasses vont être confrontées.
        ///Un fichier de compte rendu sera généré pour chacune d&apos;elles.
        ///.
        /// </summary>
        internal static string QuestionSendMultiDeclaration {
            get {
                return ResourceManager.GetString("QuestionSendMultiDeclaration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La fonctionnalité Transfert est interdite : consultez votre administrateur. .
        /// </summary>
        public static string redirectTransfert {
            get {
                return ResourceManager.GetString("redirectTransfert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actualisation de l&apos;état.
        /// </summary>
        public static string RefreshAllFailure {
            get {
                // RefreshAllFailure and RefreshAllTitle return the same text under different keys.
                return ResourceManager.GetString("RefreshAllFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actualisation de l&apos;état.
        /// </summary>
        public static string RefreshAllTitle {
            get {
                return ResourceManager.GetString("RefreshAllTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Secours.
        /// </summary>
        public static string Rescue {
            get {
                return ResourceManager.GetString("Rescue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à RIB.
        /// </summary>
        internal static string RibText {
            get {
                return ResourceManager.GetString("RibText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les déclarations suivantes ne seront pas sauvegardées car leur date de création est postérieure à la date du jour ({0}).
        ///Voulez-vous forcer la sauvegarde de ces déclarations ?.
        /// </summary>
        public static string SaveDeclarationMessage {
            get {
                // The text contains {0}. It is filled by EdiDesktopStrings.SaveDeclarationMessage.
                return ResourceManager.GetString("SaveDeclarationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarde.
        /// </summary>
        public static string SaveFileDialogTitle {
            get {
                return ResourceManager.GetString("SaveFileDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le fichier demandé par votre administrateur a bien été importé, veuillez supprimer la partie des données {0} dans votre navigateur..
        /// </summary>
        public static string SaveInfoDelete {
            get {
                // The text contains {0}. It is filled by EdiDesktopStrings.SaveInfoDelete.
                return ResourceManager.GetString("SaveInfoDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confrontation de déclaration annulée..
        /// </summary>
        public static string SendDeclarationCanceled {
            get {
                return ResourceManager.GetString("SendDeclarationCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Confrontation de déclaration échouée..
        /// </summary>
        public static string SendDeclarationFailure {
            get {
                return ResourceManager.GetString("SendDeclarationFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher barre de titres dans la visionneuse.
        /// </summary>
        public static string ShowViewerTitleBar {
            get {
                return ResourceManager.GetString("ShowViewerTitleBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Carte.
        /// </summary>
        public static string SingleCardLabel {
            get {
                return ResourceManager.GetString("SingleCardLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Par défaut.
        /// </summary>
        public static string StyleDefault {
            get {
                return ResourceManager.GetString("StyleDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Plat.
        /// </summary>
        public static string StyleFlat {
            get {
                return ResourceManager.GetString("StyleFlat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Plat sans bordure.
        /// </summary>
        public static string StyleFlatBorderless {
            get {
                return ResourceManager.GetString("StyleFlatBorderless", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Horizontal.
        /// </summary>
        public static string StyleHorizontal {
            get {
                return ResourceManager.GetString("StyleHorizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Horizontal et Vertical.
        /// </summary>
        public static string StyleHorizontalAndVertical {
            get {
                return ResourceManager.GetString("StyleHorizontalAndVertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style 3D.
        /// </summary>
        public static string StyleLight3D {
            get {
                return ResourceManager.GetString("StyleLight3D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Aucun.
        /// </summary>
        public static string StyleNone {
            get {
                return ResourceManager.GetString("StyleNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Pop-up.
        /// </summary>
        public static string StylePopup {
            get {
                return ResourceManager.GetString("StylePopup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Surélevé.
        /// </summary>
        public static string StyleRaised {
            get {
                return ResourceManager.GetString("StyleRaised", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Surélevé 3D.
        /// </summary>
        public static string StyleRaisedLight3D {
            get {
                return ResourceManager.GetString("StyleRaisedLight3D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Régulier.
        /// </summary>
        public static string StyleRegular {
            get {
                return ResourceManager.GetString("StyleRegular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Petits points.
        /// </summary>
        public static string StyleSmallDots {
            get {
                return ResourceManager.GetString("StyleSmallDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Plein.
        /// </summary>
        public static string StyleSolid {
            get {
                return ResourceManager.GetString("StyleSolid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Enfoncé.
        /// </summary>
        public static string StyleSunken {
            get {
                return ResourceManager.GetString("StyleSunken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Enfoncé 3D.
        /// </summary>
        public static string StyleSunkenLight3D {
            get {
                return ResourceManager.GetString("StyleSunkenLight3D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Style Vertical.
        /// </summary>
        public static string StyleVertical {
            get {
                return ResourceManager.GetString("StyleVertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tableau.
        /// </summary>
        public static string TableViewLabel {
            get {
                return ResourceManager.GetString("TableViewLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Redevable.
        /// </summary>
        public static string TaxDebtorTitle {
            get {
                return ResourceManager.GetString("TaxDebtorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Formation.
        /// </summary>
        public static string TdfcText {
            get {
                return ResourceManager.GetString("TdfcText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à TVA.
        /// </summary>
        public static string TvaText {
            get {
                return ResourceManager.GetString("TvaText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inconnu.
        /// </summary>
        internal static string UnknownText {
            get {
                return ResourceManager.GetString("UnknownText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le traitement a pris en compte l&apos;ensemble des déclarations non terminées depuis plus de 48h et ayant déjà fait l&apos;objet d&apos;une tentative de Confrontation..
        /// </summary>
        public static string UpdateDeclarationInBeginning {
            get {
                // The 48-hour threshold appears only in this message. The rule itself is not
                // applied here.
                return ResourceManager.GetString("UpdateDeclarationInBeginning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapatriement.
        /// </summary>
        public static string UpdateDeclarationInBeginningTitle {
            get {
                return ResourceManager.GetString("UpdateDeclarationInBeginningTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le statut de certaines déclarations n&apos;a pas pu être mis à jour. Veuillez réessayer ultérieurement..
        /// </summary>
        public static string UpdateDeclarationStatusesFailed {
            get {
                return ResourceManager.GetString("UpdateDeclarationStatusesFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune déclaration en cours n&apos;est éligible au Rapatriement..
        /// </summary>
        public static string UpdateNothingToDoText {
            get {
                return ResourceManager.GetString("UpdateNothingToDoText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rapatriement.
        /// </summary>
        public static string UpdateStatusTitle {
            get {
                return ResourceManager.GetString("UpdateStatusTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bienvenue dans l&apos;assistant d&apos;importation EDI DADS..
        /// </summary>
        public static string WelcomeToImportWizardEdiDads {
            get {
                return ResourceManager.GetString("WelcomeToImportWizardEdiDads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bienvenue dans l&apos;assistant d&apos;importation EDI TDFC..
        /// </summary>
        public static string WelcomeToImportWizardEdiTdfc {
            get {
                return ResourceManager.GetString("WelcomeToImportWizardEdiTdfc", resourceCulture);
            }
        }
        
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DSN - Dépôt Déclaration Sociale Nominative.
        /// </summary>
        public static string ErrorDadsuInterfaceV3 {
            get {
                return ResourceManager.GetString("ErrorDadsuInterfaceV3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette déclaration a déjà été importée. Voulez-vous la mettre à jour depuis le fichier EDI ?
        /// </summary>
        public static string ErrorImportDeclarationExist {
            get {
                return ResourceManager.GetString("ErrorImportDeclarationExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Requête EDI
        /// </summary>
        public static string EdiRequeteText {
            get {
                return ResourceManager.GetString("EdiRequeteText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à DSN
        /// </summary>
        public static string IconDsnLabel {
            get {
                return ResourceManager.GetString("IconDsnLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déclaration Sociale Nominative
        /// </summary>
        public static string DsnText {
            get {
                return ResourceManager.GetString("DsnText", resourceCulture);
            }
        }        
    
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mensuelle
        /// </summary>
        public static string IconMensuelleLabel {
            get {
                return ResourceManager.GetString("IconMensuelleLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Arrêt Travail
        /// </summary>
        public static string IconArretRepriseTravailLabel {
            get {
                return ResourceManager.GetString("IconArretRepriseTravailLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fin Contrat
        /// </summary>
        public static string IconFinContratTravailLabel {
            get {
                return ResourceManager.GetString("IconFinContratTravailLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déclaration mensuelle
        /// </summary>
        public static string MensuelleText {
            get {
                return ResourceManager.GetString("MensuelleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Arrêt et reprise de Travail
        /// </summary>
        public static string ArretTravailText {
            get {
                return ResourceManager.GetString("ArretTravailText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Fin de Contrat
        /// </summary>
        public static string FinContratText {
            get {
                return ResourceManager.GetString("FinContratText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Historique
        /// </summary>
        public static string HistoriqueText {
            get {
                return ResourceManager.GetString("HistoriqueText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Reprise de Travail
        /// </summary>
        public static string RepriseTravailText {
            get {
                return ResourceManager.GetString("RepriseTravailText", resourceCulture);
            }
        }
    }
}
