using System;
using Eai.Shell.Adaptor;

using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Adaptor
{
    //-------------------------------------------
    //  IDeclarationAdaptorAgent
    //-------------------------------------------

    /// <summary>DeclarationAdaptorAgent registration (uri)</summary>
    public sealed class IDeclarationAdaptorAgentRegistration
    {
        /// <summary>Unambiguous uri to the DeclarationAdaptorAgent interface implementation</summary>
        public static readonly string Uri			= "DeclarationAdaptorAgent";

        /// <summary>
        /// The private constructor means this class is never instantiated; it only holds the Uri
        /// constant.
        /// </summary>
        private IDeclarationAdaptorAgentRegistration() {}
    }

    /// <summary>
    /// Gives access to all the declarations operations
    /// </summary>
    public interface IDeclarationAdaptorAgent
    {

        /// <summary>
        /// Takes the application and portal descriptions the agent works with; the other members
        /// are declared after this one on the contract.
        /// </summary>
        void Initialize(EaiApplicationInfo	applicationInfo,
                        EaiPortalInfo       portalInfo);

        /// <summary>
        /// Submits a declaration of the given type for the tax debtor, with body as the declaration
        /// content, and returns a string result to the caller.
        /// </summary>
        string    PostDeclaration(DeclarationTypeEnum       type,
                                  DeclarationInfo           declarationInfo,
                                  TaxDebtorInfo             taxDebtor,
                                  string                    body);

        /// <summary>
        /// Takes the declaration type as a plain int rather than DeclarationTypeEnum, so callers
        /// pass the numeric value.
        /// </summary>
        void ShowDeclarations(int type);

        /// <summary>tests whether service is available or not</summary>
        void TestAlive();

        /// <summary>Retrieves the status of the specified declaration</summary>
        /// <param name="id">dlc_id_transaction</param>
        /// <returns>the status of the declaration</returns>
        DeclarationStatusEnum GetDeclarationStatus(string id);
        
        /// <summary>Gets the result of the rib to iban conversion request from the bank(via the EDI platform)</summary>
        /// <param name="idFonctionnel">The identifier of the original request</param>
        /// <returns>The result of the operation</returns>
        string GetResultRibToIban(string idFonctionnel, out int error);

        /// <summary>Sends a rib to iban conversion request</summary>
        string PostRibToIban(DeclarationInfo declarationInfo,
                             TaxDebtorInfo   taxDebtor, 
                             string          body,
                             out int         errorCode);
    }
}
