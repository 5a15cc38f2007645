/*
 * Remote agent contract the adaptor calls through a proxy. TestAlive serves as the liveness probe,
 * Initialize runs after creation or after a successful probe, and the remaining methods mirror the
 * adaptor's operations.
 */
using Eai.Services.Declarations.Protocol;
using Eai.Shell.Adaptor;

namespace Eai.Services.Declarations.Adaptor
{
    public interface IDeclarationAdaptorAgent
	{
        void Initialize(EaiApplicationInfo applicationInfo, EaiPortalInfo portalInfo);
        string PostDeclaration(DeclarationTypeEnum type, Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body);
        string PostDeclarationV4(DeclarationTypeEnum type, Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body); 
        /// <summary>
        /// Takes the declaration type as an int; the adaptor casts its enum before calling.
        /// </summary>
        void ShowDeclarations(int type);
        /// <summary>
        /// Any exception here makes the adaptor discard the proxy and build a new one.
        /// </summary>
        void TestAlive(string user);
		DeclarationStatusEnum GetDeclarationStatus(string id);
        string GetResultRibToIban(string idFonctionnel, out int error);
        string PostRibToIban(Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body, out int errorCode);

        string GetResultEdiRequete(string idFonctionnel, out int error);
        string PostEdiRequete(Eai.Services.Declarations.Protocol.DeclarationInfo declarationInfo, Eai.Services.Declarations.Protocol.TaxDebtorInfo taxDebtor, string body, out int errorCode);
	}
}
