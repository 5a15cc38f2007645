/*
 * COM interface, fixed by its Guid, for posting TDFC declarations, with the same argument
 * factories as IDeclarationAdaptor.
 */
using System;
using System.Runtime.InteropServices;
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;

namespace Eai.Services.Declarations.Adaptor
{

    [Guid("20542754-9494-4b25-BE64-297F3775B8D2")]
    public interface IDeclarationTdfcAdaptor : IEaiAdaptor
    {
        /// <summary>
        /// DeclarationAdaptor serves this through the separate TDFC agent, passing ediResponse
        /// through unchanged.
        /// </summary>
        string PostTdfcDeclaration(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, bool ediResponse);
        
        // Simplified method AdaptorCom-DOM
        Eai.Services.Declarations.Protocol.TaxDebtorInfo CreateTaxDebtorInfo();
        Eai.Services.Declarations.Protocol.DeclarationInfo CreateDeclarationInfo();
        Eai.Services.Declarations.Protocol.Period CreatePeriod(string begin, string periodEnd);
    }
}
