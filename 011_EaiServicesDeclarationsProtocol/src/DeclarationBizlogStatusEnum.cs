using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	/// <summary>
	/// Values are implicit, numbered from zero by position, so new members go at the end to keep
	/// stored or exchanged numbers meaning the same status.
	/// </summary>
	public enum DeclarationBizlogStatusEnum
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
		InProgress,
		AcceptedByAllRecipients,
		Rescue,
		CommunicationWithOneRecipientFailed,
		PostedToOneRecipient,
		RejectedByOneRecipient,
		AcknowledgedByOneRecipient,
		AcceptedByOneRecipient,
		CompositeError,
		RejectedBySage,
		NonConformantAuthorization,
		TransformationFailed,
		NonConformantEdi,
		NonConformantFormat,
		NonConformantVersion,
		EdiRejectedByDestination,
		UnexpectedDeclaration,
		CommunicationWithDestinationFailed,
		NonConformantXslTransformation,
		RedirectTransfert,
		CanceledByEdiPartner,
		ErrorChecksum,
		PartlyRejected,
		InProgressWithAcceptance,
		NonConformantData,
		PostedThenClosed,
		InProgressWithErrors,
	}
}
