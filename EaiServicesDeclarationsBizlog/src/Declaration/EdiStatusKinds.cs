/*
 * Sorts the declaration statuses into groups through static switch tests, and maps a portal status
 * onto a declaration status by member name. Each test is independent: any status it does not list
 * gives false. The groups overlap, so callers may get true from several tests at once. For
 * example, CommunicationWithDestinationFailed is in IsEdiPortal, IsError and IsDestination, and
 * AuthorizedBySage is in both IsSagePortal and IsEdiPortal. Nothing is stored, so the methods can
 * be called in any order.
 */
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Bizlog.Declaration
{
	/// <summary>
	/// The kinds of the declaration statuses, behind the Is*Status flags of the declarations and of
	/// their status details; the same groups as the declarations page's icons.
	/// </summary>
	internal static class EdiStatusKinds
	{
		/// <summary>Created or taken back from the send queue, not yet at the portal.</summary>
		public static bool IsClient(DeclarationBizlogStatusEnum s)
		{
			// None is listed here, so a declaration whose status was never set counts as not yet
			// at the portal.
			switch (s)
			{
				case DeclarationBizlogStatusEnum.ReceivedBySBM:
				case DeclarationBizlogStatusEnum.None:
				case DeclarationBizlogStatusEnum.ReadyToBeSent:
				case DeclarationBizlogStatusEnum.ReadyToSend:
					return true;
			}
			return false;
		}

		/// <summary>
		/// These four statuses are not in IsError, so a send failure is found only through this
		/// test.
		/// </summary>
		public static bool IsSendError(DeclarationBizlogStatusEnum s)
		{
			switch (s)
			{
				case DeclarationBizlogStatusEnum.SageSendError:
				case DeclarationBizlogStatusEnum.EdiPartnerSendError:
				case DeclarationBizlogStatusEnum.StatusDeclarationSendError:
				case DeclarationBizlogStatusEnum.StatusDeclarationReceiptMissing:
					return true;
			}
			return false;
		}

		/// <summary>Statuses given by the authorization portal.</summary>
		public static bool IsSagePortal(DeclarationBizlogStatusEnum s)
		{
			// RejectedBySage also gives true in IsError, while AuthorizedBySage also gives true in
			// IsEdiPortal.
			return s == DeclarationBizlogStatusEnum.AuthorizedBySage || s == DeclarationBizlogStatusEnum.RejectedBySage;
		}

		/// <summary>Statuses reached after a portal submission (the declarations page's list, and the portal's own).</summary>
		public static bool IsEdiPortal(DeclarationBizlogStatusEnum s)
		{
			// Every status that IsDestination accepts is listed here as well, so a destination
			// status is always a portal status too.
			switch (s)
			{
				case DeclarationBizlogStatusEnum.StatusSendToPortal:
				case DeclarationBizlogStatusEnum.StatusReceivedResult:
				case DeclarationBizlogStatusEnum.StatusReceivedError:
				case DeclarationBizlogStatusEnum.StatusReceivedErrorPrev:
				case DeclarationBizlogStatusEnum.StatusReceivedErrorTech:
				case DeclarationBizlogStatusEnum.StatusDeclarationCompleted:
				case DeclarationBizlogStatusEnum.StatusReceivedComplement:
				case DeclarationBizlogStatusEnum.AuthorizedBySage:
				case DeclarationBizlogStatusEnum.ReceivedByEdiPartner:
				case DeclarationBizlogStatusEnum.TransformedByEdiPartner:
				case DeclarationBizlogStatusEnum.VerifiedByEdiPartner:
				case DeclarationBizlogStatusEnum.PostedToDestination:
				case DeclarationBizlogStatusEnum.AcceptedByDestination:
				case DeclarationBizlogStatusEnum.EdiRejectedByDestination:
				case DeclarationBizlogStatusEnum.NonConformantAuthorization:
				case DeclarationBizlogStatusEnum.CommunicationWithDestinationFailed:
				case DeclarationBizlogStatusEnum.AcknowledgedByDestination:
					return true;
			}
			return false;
		}

		public static bool IsComposite(DeclarationBizlogStatusEnum s)
		{
			// StatusReceivedPartial is the only composite status that IsError rejects; the other
			// two are errors as well.
			return s == DeclarationBizlogStatusEnum.StatusReceivedPartialError || s == DeclarationBizlogStatusEnum.StatusReceivedPartial || s == DeclarationBizlogStatusEnum.CompositeError;
		}

		public static bool IsError(DeclarationBizlogStatusEnum s)
		{
			// Errors from the portal, from the EDI partner and from the destination are grouped
			// together here. A status in this group may also be in IsComposite, IsSagePortal,
			// IsEdiPortal or IsDestination.
			switch (s)
			{
				case DeclarationBizlogStatusEnum.StatusReceivedANOError:
				case DeclarationBizlogStatusEnum.StatusReceivedANOErrorPrev:
				case DeclarationBizlogStatusEnum.StatusReceivedONUErreur:
				case DeclarationBizlogStatusEnum.StatusReceivedONUXMLRejet:
				case DeclarationBizlogStatusEnum.StatusEmailUnreachable:
				case DeclarationBizlogStatusEnum.StatusEmailRejected:
				case DeclarationBizlogStatusEnum.StatusINSEEUrlNonValide:
				case DeclarationBizlogStatusEnum.StatusDeclarationError:
				case DeclarationBizlogStatusEnum.StatusRemboursementRejete:
				case DeclarationBizlogStatusEnum.StatusReceivedPartialError:
				case DeclarationBizlogStatusEnum.StatusReceivedONU:
				case DeclarationBizlogStatusEnum.StatusReceivedANO:
				case DeclarationBizlogStatusEnum.StatusReceivedSignatureError:
				case DeclarationBizlogStatusEnum.StatusReceivedReject:
				case DeclarationBizlogStatusEnum.NonConformantFormat:
				case DeclarationBizlogStatusEnum.NonConformantEdi:
				case DeclarationBizlogStatusEnum.NonConformantXslTransformation:
				case DeclarationBizlogStatusEnum.CommunicationWithDestinationFailed:
				case DeclarationBizlogStatusEnum.RejectedByOneRecipient:
				case DeclarationBizlogStatusEnum.RejectedBySage:
				case DeclarationBizlogStatusEnum.TransformationFailed:
				case DeclarationBizlogStatusEnum.EdiRejectedByDestination:
				case DeclarationBizlogStatusEnum.CompositeError:
				case DeclarationBizlogStatusEnum.NonConformantVersion:
				case DeclarationBizlogStatusEnum.ErrorChecksum:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Of these five, EdiRejectedByDestination and CommunicationWithDestinationFailed also give
		/// true in IsError.
		/// </summary>
		public static bool IsDestination(DeclarationBizlogStatusEnum s)
		{
			switch (s)
			{
				case DeclarationBizlogStatusEnum.PostedToDestination:
				case DeclarationBizlogStatusEnum.AcknowledgedByDestination:
				case DeclarationBizlogStatusEnum.AcceptedByDestination:
				case DeclarationBizlogStatusEnum.EdiRejectedByDestination:
				case DeclarationBizlogStatusEnum.CommunicationWithDestinationFailed:
					return true;
			}
			return false;
		}

		/// <summary>A final status other than a success.</summary>
		public static bool IsFinalOther(DeclarationBizlogStatusEnum s)
		{
			// None of these statuses appears in any other group here, so a final status other than
			// a success gives false in every other test.
			switch (s)
			{
				case DeclarationBizlogStatusEnum.StatusCancelled:
				case DeclarationBizlogStatusEnum.StatusForwarded:
				case DeclarationBizlogStatusEnum.StatusRemboursementValide:
				case DeclarationBizlogStatusEnum.CanceledByEdiPartner:
				case DeclarationBizlogStatusEnum.RedirectTransfert:
					return true;
			}
			return false;
		}

		/// <summary>
		/// The portal's status, by name; a portal status of other services that this program has no
		/// member for leaves the status as it was (current).
		/// </summary>
		public static DeclarationBizlogStatusEnum FromPortal(Eai.Shell.Model.EdiPortal.StatusEnum status, DeclarationBizlogStatusEnum current)
		{
			DeclarationBizlogStatusEnum s;
			// The match is by exact, case-sensitive name. For example, a portal
			// StatusReceivedResult becomes the declaration status StatusReceivedResult, while a
			// portal name with no declaration member returns current unchanged.
			return System.Enum.TryParse(status.ToString(), out s) ? s : current;
		}
	}
}
