namespace Eai.Shell.Model.Main {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Eai.Shell.Kernel;
    using Eai.Shell.Model.SagePortal;
    using Eai.Shell.Model.Shared;
    using Valdera.Kernel.Core;
    using Valdera.Kernel.DateTime;
    using Valdera.Kernel.Meta;
    using Valdera.Kernel.Remoting;
    using Eai.Shell.Model.Services;
    using System.IO;
    using ServiceTypeEnum = Eai.Shell.Kernel.ServiceTypeEnum;

    /// <remarks>Valdera class name is EaiRemoteService</remarks>
    public interface IEaiRemoteService: VallaraRemoteService {
    	/// <summary>
		/// Methode distante EaiLogin.ModifyPortalLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="loginInstanceKey">Clé de l'instance distante du LoginInstanceKey</param>
        /// <param name="loginName">Parametre 'LoginName'</param>
        /// <param name="password">Parametre 'Password'</param>
        /// <param name="keepPassword">Parametre 'KeepPassword'</param>
        void LoginModifyPortalLogin(VallaraRemotingContext context, VallaraRemoteKey loginInstanceKey, string loginName, string password, bool keepPassword);
    
    	/// <summary>
		/// Methode distante EaiLogin.ModifyLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="loginInstanceKey">Clé de l'instance distante du LoginInstanceKey</param>
        /// <param name="serviceName">Parametre 'ServiceName'</param>
        /// <param name="login">Parametre 'Login'</param>
        /// <param name="pwd">Parametre 'Pwd'</param>
        /// <param name="keep">Parametre 'Keep'</param>
        void LoginModifyLogin(VallaraRemotingContext context, VallaraRemoteKey loginInstanceKey, string serviceName, string login, string pwd, bool keep);
    
    	/// <summary>
		/// Methode distante EaiCategoryOption.Update
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="categoryOptionInstanceKey">Clé de l'instance distante du CategoryOptionInstanceKey</param>
        /// <param name="Valeur">Parametre 'Valeur'</param>
        void CategoryOptionUpdate(VallaraRemotingContext context, VallaraRemoteKey categoryOptionInstanceKey, string Valeur);
    
    	/// <summary>
		/// Methode distante EaiSharedManager.RemoveVolatileLogins
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        void SharedManagerRemoveVolatileLogins(VallaraRemotingContext context);
    
    	/// <summary>
		/// Methode distante EaiSharedManager.GetNotificationEMails
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="type">Parametre 'Type'</param>
        /// <param name="reference">Parametre 'Reference'</param>
        string SharedManagerGetNotificationEMails(VallaraRemotingContext context, ServiceTypeEnum type, string reference);

    	/// <summary>
		/// Methode distante EaiSharedManager.VerifyLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        bool SharedManagerVerifyLogin(VallaraRemotingContext context);

    	/// <summary>
		/// Methode distante EaiSharedManager.GetProductName
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        string SharedManagerGetProductName(VallaraRemotingContext context);

    	/// <summary>
		/// Methode distante EaiSharedManager.GetAuthorizationPortalLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        EaiLogin SharedManagerGetAuthorizationPortalLogin(VallaraRemotingContext context);

    	/// <summary>
		/// Methode distante EaiSharedManager.CreateTmpPortalLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="loginName">Parametre 'LoginName'</param>
        /// <param name="password">Parametre 'Password'</param>
        /// <param name="keepPassword">Parametre 'KeepPassword'</param>
        EaiLogin SharedManagerCreateTmpPortalLogin(VallaraRemotingContext context, string loginName, string password, bool keepPassword);

    	/// <summary>
		/// Methode distante EaiSharedManager.UpdateNotificationEmail
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="sbmId">Parametre 'SbmId'</param>
        /// <param name="email">Parametre 'EMail'</param>
        /// <param name="persistantEmail">Parametre 'PersistantEmail'</param>
        VallaraRemoteKey SharedManagerUpdateNotificationEmail(VallaraRemotingContext context, string sbmId, string email, bool persistantEmail);
    
    	/// <summary>
		/// Methode distante EaiSharedManager.CreateNotificationEmail
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="type">Parametre 'Type'</param>
        /// <param name="email">Parametre 'EMail'</param>
        /// <param name="persistantEmail">Parametre 'PersistantEmail'</param>
        /// <param name="reference">Parametre 'Reference'</param>
        VallaraRemoteKey SharedManagerCreateNotificationEmail(VallaraRemotingContext context, ServiceTypeEnum type, string email, bool persistantEmail, string reference);

    	/// <summary>
		/// Methode distante EaiSharedManager.LogEvent
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="codeEvent">Parametre 'CodeEvent'</param>
        /// <param name="itemIdentification">Parametre 'ItemIdentification'</param>
        /// <param name="serviceName">Parametre 'ServiceName'</param>
        /// <param name="severity">Parametre 'Severity'</param>
        /// <param name="userMessage">Parametre 'UserMessage'</param>
        /// <param name="errorMessage">Parametre 'ErrorMessage'</param>
        /// <param name="stamp">Parametre 'Stamp'</param>
        VallaraRemoteKey SharedManagerLogEvent(VallaraRemotingContext context, string codeEvent,  string itemIdentification, string serviceName, EaiEventLogSeverityEnum severity, string userMessage, string errorMessage, VallaraTimestamp stamp);
    
    	/// <summary>
		/// Methode distante EaiSharedManager.LogEvent
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="codeEvent">Parametre 'CodeEvent'</param>
        /// <param name="itemIdentification">Parametre 'ItemIdentification'</param>
        /// <param name="serviceName">Parametre 'ServiceName'</param>
        /// <param name="severity">Parametre 'Severity'</param>
        /// <param name="errorMessage">Parametre 'ErrorMessage'</param>
        VallaraRemoteKey SharedManagerLogEvent(VallaraRemotingContext context, string codeEvent,  string itemIdentification, string serviceName, EaiEventLogSeverityEnum severity, string errorMessage);
    
    	/// <summary>
		/// Methode distante EaiSharedManager.LoadConnexionConfiguration
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        EaiConfigurationInfo SharedManagerLoadConnexionConfiguration(VallaraRemotingContext context);

    	/// <summary>
		/// Methode distante EaiSharedManager.SaveConnexionConfiguration
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="configuration">Parametre 'Configuration'</param>
        void SharedManagerSaveConnexionConfiguration(VallaraRemotingContext context, EaiConfigurationInfo configuration);

    	/// <summary>
		/// Methode distante EaiSharedManager.CompareSignature
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="login">Parametre 'Login'</param>
        /// <param name="password">Parametre 'Password'</param>
        /// <param name="operationKey">Parametre 'OperationKey'</param>
        /// <param name="stamp">Parametre 'Stamp'</param>
        /// <param name="seed">Parametre 'Seed'</param>
        /// <param name="signature">Parametre 'Signature'</param>
        bool SharedManagerCompareSignature(VallaraRemotingContext context, string login, string password, string operationKey, System.DateTime stamp, string seed, string signature);

    	/// <summary>
		/// Methode distante EaiSharedManager.ComputeSignature
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="login">Parametre 'Login'</param>
        /// <param name="password">Parametre 'Password'</param>
        /// <param name="operationKey">Parametre 'OperationKey'</param>
        /// <param name="stamp">Parametre 'Stamp'</param>
        /// <param name="seed">Parametre 'Seed'</param>
        string SharedManagerComputeSignature(VallaraRemotingContext context, string login, string password, string operationKey, System.DateTime stamp, string seed);

    	/// <summary>
		/// Methode distante EaiSharedManager.CreatePortalLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="portalName">Parametre 'PortalName'</param>
        /// <param name="loginName">Parametre 'LoginName'</param>
        /// <param name="password">Parametre 'Password'</param>
        /// <param name="keepPassword">Parametre 'KeepPassword'</param>
        void SharedManagerCreatePortalLogin(VallaraRemotingContext context, string portalName, string loginName, string password, bool keepPassword);

    	/// <summary>
		/// Methode distante EaiSharedManager.CreateXslTransform
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="authorisationUrl">Parametre 'AuthorisationUrl'</param>
        /// <param name="fileName">Parametre 'FileName'</param>
        /// <param name="xslTransformType">Parametre 'XslTransformType'</param>
        /// <param name="identificateur">Parametre 'Identificateur'</param>
        void SharedManagerCreateXslTransform(VallaraRemotingContext context, string authorisationUrl, string fileName, EaiXslTransformTransformTypeEnum xslTransformType, string identificateur);

    	/// <summary>
		/// Methode distante EaiSharedManager.TestConnectionEdiPortal
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="adresse">Parametre 'Adresse'</param>
        bool SharedManagerTestConnectionEdiPortal(VallaraRemotingContext context, string adresse);

    	/// <summary>
		/// Methode distante EaiSharedManager.TestConnectionSagePortal
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="configuration">Parametre 'Configuration'</param>
        /// <param name="testLoginKey">Parametre 'TestLoginKey'</param>
        string SharedManagerTestConnectionSagePortal(VallaraRemotingContext context, EaiConfigurationInfo configuration, VallaraRemoteKey testLoginKey);

    	/// <summary>
		/// Methode distante EaiSharedManager.RetrieveFormTVAConfig
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="adresse">Parametre 'Adresse'</param>
        bool SharedManagerRetrieveFormTvaConfig(VallaraRemotingContext context, string adresse);

        /// <summary>
		/// Methode distante EaiSharedManager.RecoverPassword
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="codeClient">Parametre 'CodeClient'</param>
        /// <param name="serialNumber">Parametre 'SerialNumber'</param>
        bool SharedManagerRecoverPassword(VallaraRemotingContext context, string codeClient, string serialNumber, string emailresponse);

    	/// <summary>
		/// Methode distante EaiSharedManager.DeleteLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="serviceName">Parametre 'ServiceName'</param>
        void SharedManagerDeleteLogin(VallaraRemotingContext context, string serviceName);
    
    	/// <summary>
		/// Methode distante EaiSharedManager.DeleteLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="loginKey">Parametre 'LoginKey'</param>
        void SharedManagerDeleteLogin(VallaraRemotingContext context, VallaraRemoteKey loginKey);
    
        /// <summary>
        /// Methode distante EaiSharedManager.DownloadAllStyleSheet
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        void SharedManagerDownloadAllStyleSheet(VallaraRemotingContext context);

        /// <summary>
        /// Methode distante EaiSharedManager.DownloadStyleSheet
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="fileName">Parametre 'FileName'</param>
        /// <param name="bancaire">boolean false si RAS</param>
        bool SharedManagerDownloadStyleSheet(VallaraRemotingContext context, string fileName, bool bancaire);

    	/// <summary>
		/// Methode distante EaiSharedManager.UnZipDocumentToByte
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="innerText">Parametre 'InnerText'</param>
        byte[] SharedManagerUnZipDocumentToByte(VallaraRemotingContext context, string innerText);
    
        /// <summary>
		/// Methode distante EaiSharedManager.ZipBytesDocumentToString
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="document">Parametre 'Document'</param>
        string SharedManagerZipBytesDocumentToString(VallaraRemotingContext context, byte[] document);

    	/// <summary>
		/// Methode distante EaiSharedManager.DecryptedPassword
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="str">Parametre 'Str'</param>
        /// <param name="seed">Parametre 'Seed'</param>
        string SharedManagerDecryptedPassword(VallaraRemotingContext context, string str, string seed);

    	/// <summary>
		/// Methode distante EaiSharedManager.EncryptPassword
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="password">Parametre 'Password'</param>
        string[] SharedManagerEncryptPassword(VallaraRemotingContext context, string password);
    
    	/// <summary>
		/// Methode distante EaiSharedManager.ConvertTypeLabelToTypeString
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="label">Parametre 'Label'</param>
        string SharedManagerConvertTypeLabelToTypeString(VallaraRemotingContext context, string label);

    	/// <summary>
		/// Methode distante EaiSharedManager.CreateLogin
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="serviceName">Parametre 'ServiceName'</param>
        /// <param name="login">Parametre 'Login'</param>
        /// <param name="pwd">Parametre 'Pwd'</param>
        /// <param name="keep">Parametre 'Keep'</param>
        VallaraRemoteKey SharedManagerCreateLogin(VallaraRemotingContext context, string serviceName, string login, string pwd, bool keep);

    	/// <summary>
		/// Methode distante EaiSharedManager.GetEbicsRight
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="urlWS">Parametre 'UrlWS'</param>
        /// <param name="tabTransfert">Parametre 'TabTransfert'</param>
        /// <param name="productInfo">Parametre 'ProductInfo'</param>
        EbicsRights SharedManagerGetEbicsRight(VallaraRemotingContext context, string urlWS, EbicsTransfert[] tabTransfert, ProductInfo productInfo);

    	/// <summary>
		/// Methode distante EaiSharedManager.CreateTransfertEbics
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="codeBic">Parametre 'CodeBic'</param>
        /// <param name="identifiant">Parametre 'Identifiant'</param>
        /// <param name="isTest">Parametre 'IsTest'</param>
        /// <param name="resultat">Parametre 'Resultat'</param>
        /// <param name="sens">Parametre 'Sens'</param>
        /// <param name="typeTransfert">Parametre 'TypeTransfert'</param>
        /// <param name="serviceType">Parametre 'ServiceType'</param>
        /// <param name="bankCode">Parametre 'BankCode'</param>
        /// <param name="bankName">Parametre 'BankName'</param>
        /// <param name="signataire">Parametre 'Signataire'</param>
        EbicsTransfert SharedManagerCreateTransfertEbics(VallaraRemotingContext context, string codeBic, string identifiant, bool isTest, string resultat, string sens, string typeTransfert, string serviceType, string bankCode, string bankName, bool signataire);

    	/// <summary>
		/// Methode distante EaiSharedManager.CountTransfertEbics
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="urlWS">Parametre 'UrlWS'</param>
        /// <param name="tabTransfert">Parametre 'TabTransfert'</param>
        /// <param name="productInfo">Parametre 'ProductInfo'</param>
        EbicsRights SharedManagerCountTransfertEbics(VallaraRemotingContext context, string urlWS, EbicsTransfert[] tabTransfert, ProductInfo productInfo);

        /// <summary>
		/// Methode distante EaiSharedManager.StyleSheetDir
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        string SharedManagerStyleSheetDir(VallaraRemotingContext context);

        /// <summary>
		/// Methode distante EaiSharedManager.DefaultSagePortalUrl
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        string SharedManagerDefaultSagePortalUrl(VallaraRemotingContext context);

        /// <summary>
        /// Methode distante EaiSharedManager.NeedVerifyLoginPassword
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="identifiant">Parametre 'Identifiant'</param>
        /// <param name="authorizationPortalName">Parametre 'AuthorizationPortalName'</param>
        bool SharedManagerNeedVerifyLoginPassword(VallaraRemotingContext context, string identifiant, string authorizationPortalName);

        /// <summary>
        /// Methode distante EaiSharedManager.DeleteNotificationEMail
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="EmailKey">Parametre 'EmailKey'</param>
        void SharedManagerDeleteNotificationEMail(VallaraRemotingContext context, VallaraRemoteKey EmailKey);

        /// <summary>
        /// Methode distante EaiSharedManager.DataUpload : soumission des données.
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="refName">référence du stream</param>
        /// <param name="refStream">stream à transférer</param>
        bool SharedManagerDataUpload(VallaraRemotingContext context, string refName, Stream refStream);

        /// <summary>
        /// Methode distante EaiSharedManager.DataDownload : téléchargement des données.
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="refName">référence du stream</param>
        /// <param name="refStream">stream à télécharger</param>
        bool SharedManagerDataDownload(VallaraRemotingContext context, string refName, ref Stream refStream);


        /// <summary>
        /// Methode distante EaiSharedManager.TransformByXSLView
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="doc">document</param>
        /// <param name="stylesheet">feuille de style</param>
        /// <param name="outputFile"> fichier de sortie, ecriture sur le disque à partir de l'objet Remoting</param>
        void SharedManagerTransformByXSLView(VallaraRemotingContext context, XmlDocument doc, string stylesheet, Stream outputFile);

        /// <summary>
		/// Methode distante EaiSharedManager.TestServeur
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        bool SharedManagerTestServeur(VallaraRemotingContext context);

        /// <summary>
		/// Methode distante EaiSharedManager.CreateCategory
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="Name">Parametre 'Name'</param>
        /// <param name="Valeur">Parametre 'Valeur'</param>
        VallaraRemoteKey SharedManagerCreateCategory(VallaraRemotingContext context, string Name, string Valeur);
        
        /// <summary>
		/// Methode distante EaiSharedManager.GetListCertificat
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="store">Parametre 'store'</param>
        /// <param name="StoreLocationUser">Parametre 'StoreLocationUser'</param>
        /// <param name="hasPrivateKey">Parametre 'hasPrivateKey'</param>
        /// <param name="ExportPrivateKey">Parametre 'ExportPrivateKey'</param>
        /// <param name="withAutority">Parametre 'withAutority'</param>
        List<IEaiCertificatValue> SharedManagerGetListCertificat(VallaraRemotingContext context, string store, bool StoreLocationUser, bool? hasPrivateKey, bool? ExportPrivateKey, bool? withAutority);

        /// <summary>
        /// Methode distante EaiSharedManager.DeleteLogEvents
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="tabIdentifiant">Parametre 'tabIdentifiant'</param>
        void SharedManagerDeleteLogEvents(VallaraRemotingContext context, string[] tabIdentifiant);


        /// <summary>
		/// Methode distante EaiSharedManager.IsServerNotFailed
		/// </summary>
		/// <param name="context">Contexte de remoting de l'appel</param>
        bool SharedManagerIsServerNotFailed(VallaraRemotingContext context);

        /// <summary>
        /// Vérifier l'existance du fichier destination choisi
        /// </summary>
        /// <param name="context">Contexte de remoting de l'appel</param>
        /// <param name="fileName">nom du fichier</param>
        /// <param name="fromDataRacine">si le fichier à vérifier depuis le repertoire data-racine</param>
        bool SharedManagerFileExist(VallaraRemotingContext context, string fileName, bool fromDataRacine);
    }
}
