/*
 * Declares the COM contract, fixed by its Guid, that DeclarationAdaptor implements for posting
 * declarations, querying status, RIB/IBAN and EDI requests, plus factories for the argument
 * objects. Post and request methods return a string from the remote agent, and the out parameters
 * carry codes set by that agent, except in PostDeclarationV4, where the code comes from launching
 * the application.
 */
using System;
using System.Runtime.InteropServices;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;

namespace Eai.Services.Declarations.Adaptor
{
    [Guid("F0147BBD-9CF3-4567-A680-5BCE03DE88A8")]
    public interface IDeclarationAdaptor : IEaiAdaptor
    {
        /// <summary>
        /// DeclarationAdaptor answers true for every type.
        /// </summary>
        bool Supports(DeclarationTypeEnum type);
        string PostDeclaration(DeclarationTypeEnum type, Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body);
        void ShowDeclarations(DeclarationTypeEnum type);
        /// <summary>
        /// Failures reach the caller as a VallaraException carrying OperationFailure.
        /// </summary>
        DeclarationStatusEnum GetDeclarationStatus(string id);
        /// <summary>
        /// DeclarationAdaptor always throws here.
        /// </summary>
        void Configure(DeclarationTypeEnum type);

        // Simplified method AdaptorCom-DOM:
        Eai.Services.Declarations.Protocol.TaxDebtorInfo CreateTaxDebtorInfo();
        Eai.Services.Declarations.Protocol.DeclarationInfo CreateDeclarationInfo();
        Eai.Services.Declarations.Protocol.Period CreatePeriod(string begin, string periodEnd);

        string GetResultRibToIban(string idFonctionnel, out int error);
        string PostRibToIban(Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body, out int errorCode);

        /// <summary>
        /// In DeclarationAdaptor, V2 and V3 forward to the same agent call as PostDeclaration.
        /// </summary>
        string PostDeclarationV2(DeclarationTypeEnum type, Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body);
        string PostDeclarationV3(DeclarationTypeEnum type, Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body);

        /// <summary>
        /// erreur is the only way a launch failure is reported without an exception, and null is
        /// then returned.
        /// </summary>
        string PostDeclarationV4(DeclarationTypeEnum type, Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body, out int erreur);

        string GetResultEdiRequete(string idFonctionnel, out int error);
        string PostEdiRequete(Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body, out int errorCode);
    }

}
