namespace Eai.Shell.Model.Shared {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class EaiSharedBaseStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EaiSharedBaseStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Eai.Shell.Model.Shared.EaiSharedBaseStrings", typeof(EaiSharedBaseStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Catégorie de traitement.
        /// </summary>
        public static string CategoryOption {
            get {
                return ResourceManager.GetString("CategoryOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom global.
        /// </summary>
        public static string CategoryOptionName {
            get {
                return ResourceManager.GetString("CategoryOptionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur optionnelle associée à la catégorie.
        /// </summary>
        public static string CategoryOptionStringValue {
            get {
                return ResourceManager.GetString("CategoryOptionStringValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Stratégie de purge de log.
        /// </summary>
        public static string EaiEventLogInterface {
            get {
                return ResourceManager.GetString("EaiEventLogInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogInterfaceCodeEvent {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceCodeEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogInterfaceCreationDate {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceCreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date et heure de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogInterfaceCreationDateTime {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceCreationDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Heure de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogInterfaceCreationTime {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceCreationTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogInterfaceDescription {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Archivage.
        /// </summary>
        public static string EaiEventLogInterfaceIsArchive {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceIsArchive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identification de l&apos;élément.
        /// </summary>
        public static string EaiEventLogInterfaceItemIdentification {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceItemIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dossier de sauvegarde.
        /// </summary>
        public static string EaiEventLogInterfaceSaveFolder {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceSaveFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant du fichier.
        /// </summary>
        public static string EaiEventLogInterfaceSBMId {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Service.
        /// </summary>
        public static string EaiEventLogInterfaceService {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sévérité.
        /// </summary>
        public static string EaiEventLogInterfaceSeverity {
            get {
                return ResourceManager.GetString("EaiEventLogInterfaceSeverity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogModelCodeEvent {
            get {
                return ResourceManager.GetString("EaiEventLogModelCodeEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogModelCreationDate {
            get {
                return ResourceManager.GetString("EaiEventLogModelCreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Heure de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogModelCreationTime {
            get {
                return ResourceManager.GetString("EaiEventLogModelCreationTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description de l&apos;évènement.
        /// </summary>
        public static string EaiEventLogModelDescription {
            get {
                return ResourceManager.GetString("EaiEventLogModelDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Archivage.
        /// </summary>
        public static string EaiEventLogModelIsArchive {
            get {
                return ResourceManager.GetString("EaiEventLogModelIsArchive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identification de l&apos;élément.
        /// </summary>
        public static string EaiEventLogModelItemIdentification {
            get {
                return ResourceManager.GetString("EaiEventLogModelItemIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dossier de sauvegarde.
        /// </summary>
        public static string EaiEventLogModelSaveFolder {
            get {
                return ResourceManager.GetString("EaiEventLogModelSaveFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant du fichier.
        /// </summary>
        public static string EaiEventLogModelSBMId {
            get {
                return ResourceManager.GetString("EaiEventLogModelSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Service.
        /// </summary>
        public static string EaiEventLogModelService {
            get {
                return ResourceManager.GetString("EaiEventLogModelService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sévérité.
        /// </summary>
        public static string EaiEventLogModelSeverity {
            get {
                return ResourceManager.GetString("EaiEventLogModelSeverity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, archiver les fichiers du dossier.
        /// </summary>
        public static string EaiEventLogSeverityEnumArchiveError {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumArchiveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information, archiver les fichiers du dossier.
        /// </summary>
        public static string EaiEventLogSeverityEnumArchiveInformation {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumArchiveInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement, archiver les fichiers du dossier.
        /// </summary>
        public static string EaiEventLogSeverityEnumArchiveWarning {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumArchiveWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur créée par l&apos;échec d&apos;un flux métier, archiver les fichiers du dossier.
        /// </summary>
        public static string EaiEventLogSeverityEnumCommerceError {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumCommerceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information créée durant un processus métier, archiver les fichiers du dossier.
        /// </summary>
        public static string EaiEventLogSeverityEnumCommerceInformation {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumCommerceInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement créé durant un processus métier, archiver les fichiers du dossier.
        /// </summary>
        public static string EaiEventLogSeverityEnumCommerceWarning {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumCommerceWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur.
        /// </summary>
        public static string EaiEventLogSeverityEnumError {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information.
        /// </summary>
        public static string EaiEventLogSeverityEnumInformation {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune.
        /// </summary>
        public static string EaiEventLogSeverityEnumNone {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement.
        /// </summary>
        public static string EaiEventLogSeverityEnumWarning {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Log de commerce - Erreur.
        /// </summary>
        public static string EaiEventLogSeverityEnumx10 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Log de commerce - Information.
        /// </summary>
        public static string EaiEventLogSeverityEnumx11 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Log de commerce - Avertissement.
        /// </summary>
        public static string EaiEventLogSeverityEnumx12 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Dual - Erreur.
        /// </summary>
        public static string EaiEventLogSeverityEnumx13 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Dual - Information.
        /// </summary>
        public static string EaiEventLogSeverityEnumx14 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx14", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Dual - Avertissement.
        /// </summary>
        public static string EaiEventLogSeverityEnumx15 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Archive des fichiers.
        /// </summary>
        public static string EaiEventLogSeverityEnumx16 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx16", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Co-Production - Erreur.
        /// </summary>
        public static string EaiEventLogSeverityEnumx4 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Co-Production - Information.
        /// </summary>
        public static string EaiEventLogSeverityEnumx5 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Co-Production - Avertissement.
        /// </summary>
        public static string EaiEventLogSeverityEnumx6 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Production - Erreur.
        /// </summary>
        public static string EaiEventLogSeverityEnumx7 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Production - Information.
        /// </summary>
        public static string EaiEventLogSeverityEnumx8 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Production - Avertissement.
        /// </summary>
        public static string EaiEventLogSeverityEnumx9 {
            get {
                return ResourceManager.GetString("EaiEventLogSeverityEnumx9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Authentification.
        /// </summary>
        public static string EaiLoginInterface {
            get {
                return ResourceManager.GetString("EaiLoginInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe déchiffré.
        /// </summary>
        public static string EaiLoginInterfaceDecryptPassword {
            get {
                return ResourceManager.GetString("EaiLoginInterfaceDecryptPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date d&apos;expiration.
        /// </summary>
        public static string EaiLoginInterfaceExpirationDate {
            get {
                return ResourceManager.GetString("EaiLoginInterfaceExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Conservation du mot de passe.
        /// </summary>
        public static string EaiLoginInterfaceKeepPassword {
            get {
                return ResourceManager.GetString("EaiLoginInterfaceKeepPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Login.
        /// </summary>
        public static string EaiLoginInterfaceLogin {
            get {
                return ResourceManager.GetString("EaiLoginInterfaceLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        public static string EaiLoginInterfacePassword {
            get {
                return ResourceManager.GetString("EaiLoginInterfacePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant de l&apos;enregistrement.
        /// </summary>
        public static string EaiLoginInterfaceSBMId {
            get {
                return ResourceManager.GetString("EaiLoginInterfaceSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salage.
        /// </summary>
        public static string EaiLoginInterfaceSeed {
            get {
                return ResourceManager.GetString("EaiLoginInterfaceSeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du service.
        /// </summary>
        public static string EaiLoginInterfaceServiceName {
            get {
                return ResourceManager.GetString("EaiLoginInterfaceServiceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe déchiffré.
        /// </summary>
        public static string EaiLoginModelDecryptPassword {
            get {
                return ResourceManager.GetString("EaiLoginModelDecryptPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date d&apos;expiration.
        /// </summary>
        public static string EaiLoginModelExpirationDate {
            get {
                return ResourceManager.GetString("EaiLoginModelExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Conservation du mot de passe.
        /// </summary>
        public static string EaiLoginModelKeepPassword {
            get {
                return ResourceManager.GetString("EaiLoginModelKeepPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Login.
        /// </summary>
        public static string EaiLoginModelLogin {
            get {
                return ResourceManager.GetString("EaiLoginModelLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        public static string EaiLoginModelPassword {
            get {
                return ResourceManager.GetString("EaiLoginModelPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant de l&apos;enregistrement.
        /// </summary>
        public static string EaiLoginModelSBMId {
            get {
                return ResourceManager.GetString("EaiLoginModelSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salage.
        /// </summary>
        public static string EaiLoginModelSeed {
            get {
                return ResourceManager.GetString("EaiLoginModelSeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du service.
        /// </summary>
        public static string EaiLoginModelServiceName {
            get {
                return ResourceManager.GetString("EaiLoginModelServiceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Emails de notification.
        /// </summary>
        public static string EaiNotificationEMailInterface {
            get {
                return ResourceManager.GetString("EaiNotificationEMailInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse E-mail.
        /// </summary>
        public static string EaiNotificationEMailInterfaceEMail {
            get {
                return ResourceManager.GetString("EaiNotificationEMailInterfaceEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Associé au système (DNA).
        /// </summary>
        public static string EaiNotificationEMailInterfacePersistent {
            get {
                return ResourceManager.GetString("EaiNotificationEMailInterfacePersistent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant de l&apos;enregistrement.
        /// </summary>
        public static string EaiNotificationEMailInterfaceSBMId {
            get {
                return ResourceManager.GetString("EaiNotificationEMailInterfaceSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        public static string EaiNotificationEMailInterfaceType {
            get {
                return ResourceManager.GetString("EaiNotificationEMailInterfaceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse E-mail.
        /// </summary>
        public static string EaiNotificationEMailModelEMail {
            get {
                return ResourceManager.GetString("EaiNotificationEMailModelEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant rattachement système.
        /// </summary>
        public static string EaiNotificationEMailModelIdentifiantRattachement {
            get {
                return ResourceManager.GetString("EaiNotificationEMailModelIdentifiantRattachement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Associé au système (DNA).
        /// </summary>
        public static string EaiNotificationEMailModelPersistent {
            get {
                return ResourceManager.GetString("EaiNotificationEMailModelPersistent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant de l&apos;enregistrement.
        /// </summary>
        public static string EaiNotificationEMailModelSBMId {
            get {
                return ResourceManager.GetString("EaiNotificationEMailModelSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        public static string EaiNotificationEMailModelType {
            get {
                return ResourceManager.GetString("EaiNotificationEMailModelType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Configuration.
        /// </summary>
        public static string EaiSettingInterface {
            get {
                return ResourceManager.GetString("EaiSettingInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clé de configuration.
        /// </summary>
        public static string EaiSettingInterfaceKey {
            get {
                return ResourceManager.GetString("EaiSettingInterfaceKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur.
        /// </summary>
        public static string EaiSettingInterfaceSettingValue {
            get {
                return ResourceManager.GetString("EaiSettingInterfaceSettingValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Configuration.
        /// </summary>
        public static string EaiSettingModel {
            get {
                return ResourceManager.GetString("EaiSettingModel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clé de configuration.
        /// </summary>
        public static string EaiSettingModelKey {
            get {
                return ResourceManager.GetString("EaiSettingModelKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur.
        /// </summary>
        public static string EaiSettingModelSettingValue {
            get {
                return ResourceManager.GetString("EaiSettingModelSettingValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Transformation xslt.
        /// </summary>
        public static string EaiXslTransformInterface {
            get {
                return ResourceManager.GetString("EaiXslTransformInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date d&apos;expiration.
        /// </summary>
        public static string EaiXslTransformInterfaceExpirationDate {
            get {
                return ResourceManager.GetString("EaiXslTransformInterfaceExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type de la transformation.
        /// </summary>
        public static string EaiXslTransformInterfaceTransformType {
            get {
                return ResourceManager.GetString("EaiXslTransformInterfaceTransformType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date d&apos;expiration.
        /// </summary>
        public static string EaiXslTransformModelExpirationDate {
            get {
                return ResourceManager.GetString("EaiXslTransformModelExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type de la transformation.
        /// </summary>
        public static string EaiXslTransformModelTransformType {
            get {
                return ResourceManager.GetString("EaiXslTransformModelTransformType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Inscription Ijss (Sweden).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumEdiIjssInscription {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumEdiIjssInscription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun(e).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumNone {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XLS Dna (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXlsDna {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXlsDna", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Banking (Spain).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslBanking {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslBanking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Dads (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslDads {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslDads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Dadsu_assur (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslDadsuAssur {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslDadsuAssur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Dna (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslDna {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslDna", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Ducs (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslDucs {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslDucs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Due (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslDue {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslDue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Facturage (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslFacturage {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslFacturage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Ijss (Sweden).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslIjss {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslIjss", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Inscription Ijss (Sweden).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslIjssInscription {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslIjssInscription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Rib to Iban.
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslRibToIban {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslRibToIban", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Tdfc (France).
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslTdfc {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslTdfc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL TVA.
        /// </summary>
        public static string EaiXslTransformTransformTypeEnumXslTva {
            get {
                return ResourceManager.GetString("EaiXslTransformTransformTypeEnumXslTva", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code de l&apos;évènement.
        /// </summary>
        public static string EventLogCodeEvent {
            get {
                return ResourceManager.GetString("EventLogCodeEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date de l&apos;évènement.
        /// </summary>
        public static string EventLogCreationDate {
            get {
                return ResourceManager.GetString("EventLogCreationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date et heure de l&apos;évènement.
        /// </summary>
        public static string EventLogCreationDateTime {
            get {
                return ResourceManager.GetString("EventLogCreationDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Heure de l&apos;évènement.
        /// </summary>
        public static string EventLogCreationTime {
            get {
                return ResourceManager.GetString("EventLogCreationTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description de l&apos;évènement.
        /// </summary>
        public static string EventLogDescription {
            get {
                return ResourceManager.GetString("EventLogDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Archivage.
        /// </summary>
        public static string EventLogIsArchive {
            get {
                return ResourceManager.GetString("EventLogIsArchive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identification de l&apos;élément.
        /// </summary>
        public static string EventLogItemIdentification {
            get {
                return ResourceManager.GetString("EventLogItemIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dossier de sauvegarde.
        /// </summary>
        public static string EventLogSaveFolder {
            get {
                return ResourceManager.GetString("EventLogSaveFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant du fichier.
        /// </summary>
        public static string EventLogSBMId {
            get {
                return ResourceManager.GetString("EventLogSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Service.
        /// </summary>
        public static string EventLogService {
            get {
                return ResourceManager.GetString("EventLogService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sévérité.
        /// </summary>
        public static string EventLogSeverity {
            get {
                return ResourceManager.GetString("EventLogSeverity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, archiver les fichiers du dossier - Log technique.
        /// </summary>
        public static string EventLogSeverityEnumArchiveError {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumArchiveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information, archiver les fichiers du dossier - Log technique.
        /// </summary>
        public static string EventLogSeverityEnumArchiveInformation {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumArchiveInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement, archiver les fichiers du dossier - Log technique.
        /// </summary>
        public static string EventLogSeverityEnumArchiveWarning {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumArchiveWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur.
        /// </summary>
        public static string EventLogSeverityEnumError {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information.
        /// </summary>
        public static string EventLogSeverityEnumInformation {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement.
        /// </summary>
        public static string EventLogSeverityEnumWarning {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Co-Production - Erreur.
        /// </summary>
        public static string EventLogSeverityEnumx5 {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumx5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Co-Production - Information.
        /// </summary>
        public static string EventLogSeverityEnumx6 {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumx6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Co-Production - Avertissement.
        /// </summary>
        public static string EventLogSeverityEnumx7 {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumx7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Production - Erreur.
        /// </summary>
        public static string EventLogSeverityEnumx8 {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumx8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Production - Information.
        /// </summary>
        public static string EventLogSeverityEnumx9 {
            get {
                return ResourceManager.GetString("EventLogSeverityEnumx9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe déchiffré.
        /// </summary>
        public static string LoginDecryptPassword {
            get {
                return ResourceManager.GetString("LoginDecryptPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date d&apos;expiration.
        /// </summary>
        public static string LoginExpirationDate {
            get {
                return ResourceManager.GetString("LoginExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Conservation du mot de passe.
        /// </summary>
        public static string LoginKeepPassword {
            get {
                return ResourceManager.GetString("LoginKeepPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Login.
        /// </summary>
        public static string LoginLogin {
            get {
                return ResourceManager.GetString("LoginLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        public static string LoginPassword {
            get {
                return ResourceManager.GetString("LoginPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant de l&apos;enregistrement.
        /// </summary>
        public static string LoginSBMId {
            get {
                return ResourceManager.GetString("LoginSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Salage.
        /// </summary>
        public static string LoginSeed {
            get {
                return ResourceManager.GetString("LoginSeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du service.
        /// </summary>
        public static string LoginServiceName {
            get {
                return ResourceManager.GetString("LoginServiceName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Authentification.
        /// </summary>
        public static string LoginUser {
            get {
                return ResourceManager.GetString("LoginUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse E-mail.
        /// </summary>
        public static string NotificationEMailEMail {
            get {
                return ResourceManager.GetString("NotificationEMailEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant rattachement système.
        /// </summary>
        public static string NotificationEMailIdentifiantRattachement {
            get {
                return ResourceManager.GetString("NotificationEMailIdentifiantRattachement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Associé au système (DNA).
        /// </summary>
        public static string NotificationEMailPersistent {
            get {
                return ResourceManager.GetString("NotificationEMailPersistent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant de l&apos;enregistrement.
        /// </summary>
        public static string NotificationEMailSBMId {
            get {
                return ResourceManager.GetString("NotificationEMailSBMId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type.
        /// </summary>
        public static string NotificationEMailType {
            get {
                return ResourceManager.GetString("NotificationEMailType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Configuration.
        /// </summary>
        public static string Setting {
            get {
                return ResourceManager.GetString("Setting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Clé de configuration.
        /// </summary>
        public static string SettingKey {
            get {
                return ResourceManager.GetString("SettingKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur.
        /// </summary>
        public static string SettingSettingValue {
            get {
                return ResourceManager.GetString("SettingSettingValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur, archiver les fichiers du dossier.
        /// </summary>
        public static string SeverityEnumArchiveAvertissement {
            get {
                return ResourceManager.GetString("SeverityEnumArchiveAvertissement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information, archiver les fichiers du dossier.
        /// </summary>
        public static string SeverityEnumArchiveErreur {
            get {
                return ResourceManager.GetString("SeverityEnumArchiveErreur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur créée durant un processus métier, archiver les fichiers du dossier.
        /// </summary>
        public static string SeverityEnumArchiveError {
            get {
                return ResourceManager.GetString("SeverityEnumArchiveError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement, archiver les fichiers du dossier.
        /// </summary>
        public static string SeverityEnumArchiveInformation {
            get {
                return ResourceManager.GetString("SeverityEnumArchiveInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information créée durant un processus métier, archiver les fichiers du dossier.
        /// </summary>
        public static string SeverityEnumArchiveWarning {
            get {
                return ResourceManager.GetString("SeverityEnumArchiveWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur.
        /// </summary>
        public static string SeverityEnumError {
            get {
                return ResourceManager.GetString("SeverityEnumError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information.
        /// </summary>
        public static string SeverityEnumInformation {
            get {
                return ResourceManager.GetString("SeverityEnumInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement.
        /// </summary>
        public static string SeverityEnumWarning {
            get {
                return ResourceManager.GetString("SeverityEnumWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Dual - Erreur.
        /// </summary>
        public static string SeverityEnumx2 {
            get {
                return ResourceManager.GetString("SeverityEnumx2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Dual - Information.
        /// </summary>
        public static string SeverityEnumx3 {
            get {
                return ResourceManager.GetString("SeverityEnumx3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à V2 - Dual - Avertissement.
        /// </summary>
        public static string SeverityEnumx8 {
            get {
                return ResourceManager.GetString("SeverityEnumx8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information - Log technique.
        /// </summary>
        public static string SeverityEnumZArchiveAvertissement {
            get {
                return ResourceManager.GetString("SeverityEnumZArchiveAvertissement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur - Log technique.
        /// </summary>
        public static string SeverityEnumZArchiveErreur {
            get {
                return ResourceManager.GetString("SeverityEnumZArchiveErreur", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avertissement - Log technique.
        /// </summary>
        public static string SeverityEnumZArchiveInformation {
            get {
                return ResourceManager.GetString("SeverityEnumZArchiveInformation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Banking (Spain).
        /// </summary>
        public static string TransformTypeEnumXslBanking {
            get {
                return ResourceManager.GetString("TransformTypeEnumXslBanking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Dads (France).
        /// </summary>
        public static string TransformTypeEnumXslDads {
            get {
                return ResourceManager.GetString("TransformTypeEnumXslDads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Ducs (France).
        /// </summary>
        public static string TransformTypeEnumXslDucs {
            get {
                return ResourceManager.GetString("TransformTypeEnumXslDucs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Tdfc (France).
        /// </summary>
        public static string TransformTypeEnumXslTdfc {
            get {
                return ResourceManager.GetString("TransformTypeEnumXslTdfc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL TVA.
        /// </summary>
        public static string TransformTypeEnumXslTva {
            get {
                return ResourceManager.GetString("TransformTypeEnumXslTva", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date d&apos;expiration.
        /// </summary>
        public static string XslTransformExpirationDate {
            get {
                return ResourceManager.GetString("XslTransformExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type de la transformation.
        /// </summary>
        public static string XslTransformTransformType {
            get {
                return ResourceManager.GetString("XslTransformTransformType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Dads (France).
        /// </summary>
        public static string XslTransformTransformTypeEnumXslBanking {
            get {
                return ResourceManager.GetString("XslTransformTransformTypeEnumXslBanking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Ducs (France).
        /// </summary>
        public static string XslTransformTransformTypeEnumXslDads {
            get {
                return ResourceManager.GetString("XslTransformTransformTypeEnumXslDads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun(e).
        /// </summary>
        public static string XslTransformTransformTypeEnumXslDucs {
            get {
                return ResourceManager.GetString("XslTransformTransformTypeEnumXslDucs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL Inscription Ijss (Sweden).
        /// </summary>
        public static string XslTransformTransformTypeEnumXslTdfc {
            get {
                return ResourceManager.GetString("XslTransformTransformTypeEnumXslTdfc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à XSL TVA.
        /// </summary>
        public static string XslTransformTransformTypeEnumXslTva {
            get {
                return ResourceManager.GetString("XslTransformTransformTypeEnumXslTva", resourceCulture);
            }
        }
    }
}
