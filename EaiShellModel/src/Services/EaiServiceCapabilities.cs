namespace Eai.Shell.Model.Services {
    using Eai.Shell.Kernel;
    using System;
    
    /// <summary>
    /// Describes what one installed product offers. Each property or method answers for that
    /// product alone: its identity, its images and which declaration services it may use.
    /// </summary>
    public interface EaiServiceCapabilities {
        /// <summary>
        /// Type de produit
        /// </summary>
        EaiServiceCapabilitiesProductTypeEnum ProductType { get; }
        string DataBaseFileName { get; }
        /// <summary>
        /// Nom du produit correspondant à cette capacité
        /// </summary>
        string ProductName { get; }
        /// <summary>
        /// Identifiant du produit correspondant à cette capacité
        /// </summary>
        string ProductId { get; }
        /// <summary>
        /// Version du produit correspondant a cette capacité
        /// </summary>
        string ProductVersion { get; }
        /// <summary>
        /// Identifiant interne de version du produit.
        ///  Utilisé lors des transactions.
        /// </summary>
        string ProductInternalVersion { get; }
        /// <summary>
        /// Nom du portail d'authorisations distant autorisant ce produit
        /// </summary>
        string AuthorizationPortalName { get; }
        /// <summary>
        /// Images are typed as object, so callers must cast each one to the type the implementation
        /// returns.
        /// </summary>
        object ApplicationIcon { get; }
        object AboutDialogImage { get; }
        string CompanyName { get; }
        object ApplicationSplashScreen { get; }
        object InfoWizardImage { get; }
        object WizardSmallImage { get; }
        object ToasterBackground { get; }
        ServiceOpCoCodeEnum OpCoCode { get; }
        string AuthorizationPortalArchiveName { get; }
        /// <summary>
        /// The IsUsabled… and Is… methods are queried on each call rather than stored, so their
        /// answers can change between calls.
        /// </summary>
        bool HasIntegratedHelp();
        string CopyrightText { get; }
        object AboutBackgroundImage { get; }
        string HelpFullPath { get; }
        bool IsUsabledDue();
        bool IsUsabledAed();
        bool IsUsabledIjss();
        bool IsValidateCGU();
        int IndexPortailImage { get; }
        bool IsUsabledEdiPmt();
        int IndexPortailImageList { get; }
        bool IsUsabledArchive();
        bool IsUsabledEbics();
        bool IsUsabledDadsu_Assur();
        bool IsEdiRibToIban();
        string FullApplicationName { get; }
        /// <summary>
        /// Takes the raw command string as given. No parsing is defined by this contract.
        /// </summary>
        void ByCommandLine(string command);
        string ErrorDucsTestMessage { get; }
        /// <summary>
        /// Only NotificationActive and IsProxy have setters. Callers may change them while running;
        /// every other member is read-only.
        /// </summary>
        bool NotificationActive { get; set; }
        bool IsProxy { get; set; }
        object SageUpdateImage { get; }
        string ProductInternalName { get; }
        bool IsUsableCerfaTva { get; }
    }
}
