namespace Eai.Services.Declarations.Model.Main
{
    using Eai.Services.Declarations.Model.Declaration;
    using Eai.Services.Declarations.Protocol;
    using Eai.Shell.Kernel;
    using Eai.Shell.Model.SagePortal;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Valdera.Kernel.Remoting;
    using System.Xml.Serialization;
    using System.Xml.Xsl;

    /// <summary>
    /// Description of the remote service provider
    /// </summary>
    public interface IEdiRemoteService : VallaraRemoteService
    {
        /// <summary>
        /// Unlike most members of this contract, this takes the EdiDeclaration object itself rather
        /// than a VallaraRemoteKey, so the caller must already hold the declaration instance. The
        /// boolean result is the only outcome the contract exposes to the caller.
        /// </summary>
        bool DeclarationAnalyseFichierDonneeCheckDetails(VallaraRemotingContext context, EdiDeclaration declaration);

        /// <summary>
        /// Update isSendBack for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="value">New value</param>
        void DeclarationUpdateIsSendBack(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, bool value);

        /// <summary>
        /// Update the final status for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="status">New status</param>
        /// <param name="isFinalStatus">Status is the final</param>
        void DeclarationUpdateFinalStatus(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, DeclarationBizlogStatusEnum status, bool isFinalStatus);

        /// <summary>
        /// Update the declaration notification email
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="EmailNot">Notification email</param>
        void DeclarationUpdateDeclarationNotificationEmail(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, string EmailNot);

        /// <summary>
        /// Retrieve the declaration document for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="converted">Indicate if the document is to be converted or not</param>
        /// <returns>Declaration document</returns>
        string DeclarationGetDeclarationDocument(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, bool converted);

        /// <summary>
        /// Set the declaration document for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="declarationDoc">document</param>
        void DeclarationSetDeclarationDocument(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, string declarationDoc);
        
        /// <summary>
        /// Retrieve the filename of the declaration document for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <returns>file name of the Declaration document</returns>
        string DeclarationGetDeclarationDocumentFileName(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey);

        /// <summary>
        /// Duplicate the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <returns>The duplicated declaration key</returns>
        VallaraRemoteKey DeclarationDuplicateDeclaration(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey);

        /// <summary>
        /// Update the RefDossier
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="refDossier">New reference of document</param>
        /// <param name="fichierTraduit">Converted file content</param>
        void DeclarationUpdateDeclarationRefDossier(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, string refDossier, string fichierTraduit);


        /// <summary>
        /// Update the Test declaration
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="test">New value of Test declaration</param>
        void DeclarationUpdateDeclarationAsTest(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, bool test);

        /// <summary>
        /// Update the period of the declaration
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="deb">New start of the period</param>
        /// <param name="fin">New end of the period</param>
        void DeclarationUpdateDeclarationPeriode(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, string deb, string fin);


        /// <summary>
        /// Update the company
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="societe">New value of the company</param>
        /// <param name="siren">New value of the siren</param>
        void DeclarationUpdateDeclarationSociete(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, string societe, string siren);
        /// <summary>
        /// Call declaration model to verify the dclaration document integrity
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        bool DeclarationVerifyChecksumDocument(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey);

        /// <summary>
        /// Call declaration model to calculate the dclaration document signature
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        void DeclarationWriteChecksumDeclaration(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey);
        
        /// <summary>
        /// Create a csv file from the specified declaration
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        void DeclarationCreateCSVFileFromDeclaration(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, string FileName);

        /// <summary>
        /// Transform the declaration document for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="outputFile">Stream receiving the transformed document</param>
        /// <param name="style">style we want to use to create the pdf</param>
        /// <param name="xmlDocFilename">document we want to use</param>
        /// <param name="type">Declaration type</param>
        bool DeclarationTransformDeclarationTransformByXSLView(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, Stream outputFile, string style, string xmlDocFilename, EdiDeclarationDeclarationTypeEnum type);

        /// <summary>
        /// Update the declaration nature for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        void DeclarationUpdateDeclarationNature(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, EdiDeclarationNatureEnum nature);

        /// <summary>
        /// Update the declaration type for the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        void DeclarationUpdateDeclarationType(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, EdiDeclarationTypeEnum type);

        /// <summary>
        /// Update the establishment of the specified declaration instance
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationInstanceKey">Declaration instance key</param>
        /// <param name="establishment">New value for the company establishment</param>
        void DeclarationUpdateDeclarationEstablishment(VallaraRemotingContext context, VallaraRemoteKey declarationInstanceKey, string establishment);

        /// <summary>
        /// Call the TvaOgaUsed to  modify it
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="tvaOgaUsedInstanceKey">TvaOgaUsed instance key</param>
        void TvaOgaUsedModifyTvaOga(VallaraRemotingContext context, VallaraRemoteKey tvaOgaUsedInstanceKey, string numeroOga, string nom, string voie, string ville, string numeroVoie, string codePostal, string sirenOga, string referenceInterne);

        /// <summary>
        /// Ask autorization to the portal
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationKey">Declaration of the document we want to send</param>
        /// <param name="Error">Error to return</param>
        AuthorizationInfo DeclarationManagerAskPortalAutorization(VallaraRemotingContext context, VallaraRemoteKey declarationKey, ref EdiResult Error);

        /// <summary>
        /// Ask transmission to the portal
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationKey">Declaration of the document we want to send</param>
        /// <param name="declarationsModified">New information update for the declaration</param>
        /// <param name="authorization">Authorization to use portal transmission</param>
        EdiResult DeclarationManagerSendToEdiPortal(VallaraRemotingContext context, VallaraRemoteKey declarationKey, AuthorizationInfo authorization, ref EdiModifyObject declarationsModified);

        /// <summary>
        /// Convert ediServiceType into serviceType
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationType">ediServiceType to convert</param>
        Eai.Shell.Kernel.ServiceTypeEnum DeclarationManagerConvertServiceTypeFromAdaptor(VallaraRemotingContext context, EdiDeclarationDeclarationTypeEnum declarationType);

        /// <summary>
        /// Call Model to delete the tracking infomation
        /// </summary>
        /// <param name="context">Remoting context</param>
        void DeclarationManagerDeleteTrackingInfo(VallaraRemotingContext context);

        /// <summary>
        /// Update folder tag
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="vallaraCol">Declaration Collection</param>
        /// <param name="nameFolder">Folder tag to place</param>
        void DeclarationManagerUpdateDeclarationFolderTag(VallaraRemotingContext context, IList<EdiDeclaration> vallaraCol, string nameFolder);

        /// <summary>
        /// Delete specified declaration in DB 
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="declarationKey">VallaraKey of declaration</param>
        void DeclarationManagerDeleteDeclarationWithVisuel(VallaraRemotingContext context, VallaraRemoteKey declarationKey);

        /// <summary>
        /// Send request for inscripting to an S3N service
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="document">Text of the document to send</param>
        /// <param name="declaration">Text of the declaration to send</param>
        /// <returns>The result of the operation (success or failure)</returns>
        EdiResult DeclarationManagerSendDadsuInscriptionDemande(VallaraRemotingContext context, string document, string declaration);

        /// <summary>
        /// Change declaration visuel expand by label
        /// </summary>
        /// <param name="context">remoting context</param>
        /// <param name="label">folder of declaration we want to change</param>
        /// <param name="state">new expand state</param>
        void DeclarationManagerChangeDeclarationVisuelExpandByLabel(VallaraRemotingContext context, string label, bool state);

        /// <summary>
        /// Returns a display name for a declaration type. It works from the enum value alone, with
        /// no declaration key, so it does not depend on any stored declaration instance.
        /// </summary>
        string DeclarationManagerGetDeclarationTypeName(VallaraRemotingContext context, EdiDeclarationDeclarationTypeEnum type);

        /// <summary>
        /// Create a new TvaOgaUsed
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="sirenClient">reference of tva oga</param>
        VallaraRemoteKey DeclarationManagerCreateTvaOgaUsed(VallaraRemotingContext context, string sirenClient, string numeroOga, string nom, string voie, string ville, string sirenOga, string codePostal, string ReferenceInterne, string numeroVoie);

        /// <summary>
        /// Delete the specified TvaOgaUsed in DB 
        /// </summary>
        /// <param name="context">context</param>
        /// <param name="tvaOgaKey">VallaraKey of the TvaOgaUsed</param>
        void DeclarationManagerDeleteTvaOgaUsed(VallaraRemotingContext context, VallaraRemoteKey tvaOgaKey);
        /// <summary>
        /// Show wich declaration has specified status and retrieve info about these declaration
        /// </summary>
        /// <param name="declarationIds">declaration ids collections</param>
        /// <param name="declarationsModified">Declaration that will has been modified</param>
        /// <param name="context">context</param>
        /// <param name="bOnlyIds">only ids or all informations</param>
        EdiResult DeclarationManagerUpdateDeclarationStatus(VallaraRemotingContext context, string[] declarationIds, bool bOnlyIds, ref EdiModifyObject declarationsModified);

        /// <summary>
        /// Check if the declaration has Bilan
        /// </summary>
        /// <param name="context">Remoting context</param>
        /// <param name="declarationKey">Declaration of the document we want to check</param>
        /// <returns>true if the declaration has Bilan</returns>
        bool DeclarationManagerHasBilan(VallaraRemotingContext context, VallaraRemoteKey declarationKey);
    }
}
