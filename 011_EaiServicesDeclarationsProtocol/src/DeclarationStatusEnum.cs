using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	/// <summary>
	/// The first twenty members share names and positions with DeclarationBizlogStatusEnum, so
	/// equal names map to equal numbers; CanceledByEdiPartner differs, 19 here.
	/// </summary>
	public enum DeclarationStatusEnum
	{
		ReceivedBySBM,
		SageSendError,
		AuthorizedBySage,
		EdiPartnerSendError,
		ReceivedByEdiPartner,
		TransformedByEdiPartner,
		VerifiedByEdiPartner,
		PostedToDestination,
		AcknowledgedByDestination,
		AcceptedByDestination,
		RejectedBySage,
		NonConformantAuthorization,
		TransformationFailed,
		NonConformantEdi,
		NonConformantFormat,
		NonConformantVersion,
		EdiRejectedByDestination,
		UnexpectedDeclaration,
		CommunicationWithDestinationFailed,
		CanceledByEdiPartner,
		Invalide,
	}
}
