using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	/// <summary>
	/// Every member but Invalide has a namesake in DeclarationBizlogStatusEnum, and equal names map
	/// to equal members, not equal numbers: from RejectedBySage on the positions differ. Invalide,
	/// a status that no member names, has a number that no status has.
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
		Invalide = -1,
	}
}
