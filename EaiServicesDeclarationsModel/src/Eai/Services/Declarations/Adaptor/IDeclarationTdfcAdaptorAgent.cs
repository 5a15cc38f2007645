/*
 * Declares a registration key and a contract for a declaration adaptor agent that extends the
 * general declaration agent with one more posting operation. Any implementation must also provide
 * every IDeclarationAdaptorAgent member, because the interface inherits them.
 */
using System;

using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Adaptor
{
    //-------------------------------------------
    //  IDeclarationTdfcAdaptorAgent
    //-------------------------------------------

    /// <summary>DeclarationTdfcAdaptorAgent registration (uri)</summary>
    public sealed class IDeclarationTdfcAdaptorAgentRegistration
    {
        /// <summary>Unambiguous uri to the DeclarationTdfcAdaptorAgent interface implementation</summary>
        public static readonly string Uri = "DeclarationTdfcAdaptorAgent";

        /// <summary>
        /// The private constructor blocks instantiation, so the class only carries the static Uri
        /// value.
        /// </summary>
        private IDeclarationTdfcAdaptorAgentRegistration() { }
    }

    /// <summary>
    /// Gives access to all the declarations operations
    /// </summary>
    public interface IDeclarationTdfcAdaptorAgent : IDeclarationAdaptorAgent
    {
        /// <summary>
        /// Unlike the inherited PostDeclaration, this takes no DeclarationTypeEnum and adds an
        /// ediResponse flag, whose effect is left to the implementation.
        /// </summary>
        string PostTdfcDeclaration(Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo,
                                   Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor,
                                   string body,
                                   bool ediResponse);
    }
}
