using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Bizlog.Declaration
{
	/// <summary>
	/// The kinds of the declaration statuses, behind the Is*Status flags of the declarations and of
	/// their status details; the same groups as the declarations page's icons.
	/// </summary>
	internal static class EdiStatusKinds
	{
		/// <summary>Created, not yet sent.</summary>
		public static bool IsClient(DeclarationBizlogStatusEnum s)
		{
			return s == DeclarationBizlogStatusEnum.ReceivedBySBM;
		}

		public static bool IsSendError(DeclarationBizlogStatusEnum s)
		{
			return s == DeclarationBizlogStatusEnum.SageSendError || s == DeclarationBizlogStatusEnum.EdiPartnerSendError;
		}

		/// <summary>Statuses given by the authorization portal.</summary>
		public static bool IsSagePortal(DeclarationBizlogStatusEnum s)
		{
			return s == DeclarationBizlogStatusEnum.AuthorizedBySage || s == DeclarationBizlogStatusEnum.RejectedBySage;
		}

		/// <summary>Statuses reached after a portal submission.</summary>
		public static bool IsEdiPortal(DeclarationBizlogStatusEnum s)
		{
			switch (s)
			{
				case DeclarationBizlogStatusEnum.AuthorizedBySage:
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
			return s == DeclarationBizlogStatusEnum.CompositeError || s == DeclarationBizlogStatusEnum.InProgress;
		}

		public static bool IsError(DeclarationBizlogStatusEnum s)
		{
			switch (s)
			{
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

		public static bool IsFinalOther(DeclarationBizlogStatusEnum s)
		{
			return s == DeclarationBizlogStatusEnum.CanceledByEdiPartner || s == DeclarationBizlogStatusEnum.RedirectTransfert || s == DeclarationBizlogStatusEnum.AcceptedByDestination;
		}

		/// <summary>
		/// The portal's status, by name; the portal statuses of other services that this program has
		/// no name for are taken to the nearest one.
		/// </summary>
		public static DeclarationBizlogStatusEnum FromPortal(Eai.Shell.Model.EdiPortal.StatusEnum status)
		{
			DeclarationBizlogStatusEnum s;
			if (System.Enum.TryParse(status.ToString(), out s))
				return s;
			switch (status)
			{
				case Eai.Shell.Model.EdiPortal.StatusEnum.AcknowledgedByCustomer:
					return DeclarationBizlogStatusEnum.AcknowledgedByDestination;
				case Eai.Shell.Model.EdiPortal.StatusEnum.WaitingForContract:
					return DeclarationBizlogStatusEnum.InProgress;
				case Eai.Shell.Model.EdiPortal.StatusEnum.InvoiceRejected:
				case Eai.Shell.Model.EdiPortal.StatusEnum.FileCheckedError:
				case Eai.Shell.Model.EdiPortal.StatusEnum.ContractError:
				case Eai.Shell.Model.EdiPortal.StatusEnum.DocumentCheckedError:
					return DeclarationBizlogStatusEnum.EdiRejectedByDestination;
				default:
					return DeclarationBizlogStatusEnum.AcceptedByDestination;
			}
		}
	}
}
