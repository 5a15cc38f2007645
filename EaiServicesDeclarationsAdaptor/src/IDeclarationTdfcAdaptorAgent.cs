/*
 * Extends the main agent contract with the TDFC post, so this agent also offers TestAlive and
 * Initialize.
 */
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;

namespace Eai.Services.Declarations.Adaptor
{
    public interface IDeclarationTdfcAdaptorAgent : IDeclarationAdaptorAgent
    {
        string PostTdfcDeclaration(DeclarationInfo declarationInfo, TaxDebtorInfo taxDebtor, string body, bool ediResponse);
    }
}
