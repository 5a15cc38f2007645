/*
 * Feeds the declarations grid: each row wraps a declaration object, and two computed columns, an
 * icon index and a login name looked up through the shared manager, are added on top of its own
 * properties. Rows are keyed by the single SBMId value, which FindObject hands to the declaration
 * manager to fetch the object back. Expanding a row builds a status sub-grid from that
 * declaration's status details. The static icon rule defined here is also called by the purge
 * grids.
 */
using System;
using System.Reflection;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Shell.Model.Shared;
using Eai.Shell.Winform;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Desktop
{
	// *******************************************************************************
	// EaiDeclGridDataSource
	// *******************************************************************************
	public class EaiDeclGridDataSource : EaiGridDataSource
	{
		/// <summary>
		/// Shared manager used only by GetLogin to look up logins by service name; set once in the
		/// constructor.
		/// </summary>
		IEaiSharedManager _sharedManager;

		// *************************************************************
		// EaiDeclGridDataSource
		// *************************************************************
		public EaiDeclGridDataSource(IEdiDeclarationManager manager, IEaiSharedManager sharedManager) : base(typeof(Eai.Services.Declarations.Bizlog.Declaration.EdiDeclarationObject), manager)
		{
			_sharedManager = sharedManager;
			// Registering computed fields lets the grid ask for IconIndex and Login like ordinary
			// properties; each request runs the matching delegate against the row.
			AddComputedField("IconIndex", typeof(int), new ComputeEaiGridPropertyValueDelegate(GetIconIndex));
			AddComputedField("Login", typeof(string), new ComputeEaiGridPropertyValueDelegate(GetLogin));
		}

		private object GetLogin(EaiGridRow r, string name)
		{
			EdiDeclaration decl = (EdiDeclaration)r.UnderlyingObject;
			if (decl != null)
			{
				// The service name is the portal name with the declaration's SBMId appended
				// directly, with no separator, so each declaration can map to its own stored
				// login.
				EaiLogin login = _sharedManager.GetLoginByServiceName(DeclarationCapabilities.Instance.AuthorizationPortalName + decl.SBMId);
				if (login != null && !String.IsNullOrEmpty(login.Login))
				{
					return login.Login;
				}
			}

			// An empty string, not null, is returned when the row has no declaration, when no
			// login is stored, or when the stored login is empty.
			return String.Empty;
		}

		// *************************************************************
		// GetIconIndex
		// *************************************************************
		private object GetIconIndex(EaiGridRow r, string name)
		{
			// The cast throws if the row wraps something other than an EdiDeclaration; the purge
			// grids use their own delegate with an as-cast instead of this one.
			EdiDeclaration decl = (EdiDeclaration)r.UnderlyingObject;
			return ComputeImageIndex(decl);
		}

		/// <summary>
		/// Shared with the purge grids, whose XML rows hold no declaration and take icon 0 without
		/// it; checks run top to bottom and the first match wins.
		/// </summary>
		public static int ComputeImageIndex(EdiDeclaration declaration)
		{
			// Zero is the fallback icon when no branch matches. Worked case: a declaration with an
			// Edi portal status that is also final gets DeclarationFinalStatusWithActionIcon,
			// while a composite one in error gets DeclarationErrorFlagIndex, because the composite
			// test only sees declarations that failed the portal tests above it.
			int rtn = 0;

			if (declaration.Status == Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.StParseMailError || declaration.IsRescueStatus || declaration.IsRedirectTransfertStatus)
			{
				// flag99.ico
				rtn = EdiDesktopReferencesBase.DeclarationBearFlagIndex;
			}
			else if (declaration.Status == Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.StRejectedByUser)
			{
				// flag3Error.ico
				rtn = EdiDesktopReferencesBase.DeclarationErrorFlagIndex;
			}
			// Needs to be defined before error status check: some statuses can be error.
			else if (declaration.IsRedirectTransfertStatus)
			{
				// in check statuses who have to be first displayed with EAI icon only
				rtn = EdiDesktopReferencesBase.DeclarationWhiteFlagIndex;
			}
			else if(declaration.IsSagePortalStatus)
			{
				// in check statuses who have to be first displayed with EAI icon only
				rtn = EdiDesktopReferencesBase.DeclarationSageDeskLoginIndex;
			}
			else if (declaration.IsEdiPortalStatus)
			{
				// drivepin.ico
				// flaggrey.ico
				if (declaration.IsFinalStatus)
				{
					rtn = EdiDesktopReferencesBase.DeclarationFinalStatusWithActionIcon;
				}
				else
				{
					rtn = EdiDesktopReferencesBase.DeclarationCompositeStatusWithActionIcon;
				}
			}
			else if (declaration.IsCompositeStatus)
			{
				if (declaration.IsErrorStatus)
				{
					rtn = EdiDesktopReferencesBase.DeclarationErrorFlagIndex;
				}
				else
				{
					rtn = EdiDesktopReferencesBase.DeclarationCompositeStatusWithActionIcon;
				}
			}
			else if (declaration.IsErrorStatus || declaration.IsSendErrorStatus)
			{
				// flag3Error.ico
				rtn = EdiDesktopReferencesBase.DeclarationErrorFlagIndex;
			}
			else if (declaration.IsFinalStatusOther)
			{
				// flag2Final.ico
				rtn = EdiDesktopReferencesBase.DeclarationFinalReportSubmittedFlagIndex;
			}
			else if (declaration.Status == DeclarationBizlogStatusEnum.StApprovedByUser)
			{
				// flag7.ico
				rtn = EdiDesktopReferencesBase.DeclarationUserChoiceFlagIndex;
			}
			else if (declaration.Status == DeclarationBizlogStatusEnum.StRequestCancel)
			{
				// flag3Error.ico
				rtn = EdiDesktopReferencesBase.DeclarationErrorFlagIndex;
			}
			else if (declaration.Status == DeclarationBizlogStatusEnum.StStopByUser)
			{
				// flag6.ico
				rtn = EdiDesktopReferencesBase.DeclarationStopByUserFlagIndex;
			}
			else if (declaration.Status == DeclarationBizlogStatusEnum.StDontSendByUser)
			{
				// flag7.ico
				rtn = EdiDesktopReferencesBase.DeclarationNoSendFlagIndex;
			}
			else if (declaration.Status == DeclarationBizlogStatusEnum.StWaitUserChoice)
			{
				rtn = 11;
			}

			return rtn;
		}

		// *************************************************************
		// CreateSubList
		// *************************************************************
		public override EaiGridDataSource CreateSubList(EaiGridRow row, PropertyInfo pi)
		{
			// A new status source is created on every expansion; when the declaration has no
			// status details it is returned with no data set.
			EaiStatusGridDataSource ds = new EaiStatusGridDataSource((IEdiDeclarationManager)_manager);
			Eai.Services.Declarations.Bizlog.Declaration.EdiDeclarationObject decl = (Eai.Services.Declarations.Bizlog.Declaration.EdiDeclarationObject)row.UnderlyingObject;
			if (decl.HasStatusDetails)
			{
				ds.SetDataSource(decl.StatusDetails);
			}
			return ds;
		}

		// *************************************************************
		// GetIndexNames
		// *************************************************************
		public override string[] GetIndexNames()
		{
			// The key has one entry, SBMId, so FindObject can read key[0] directly.
			return new string[]{ EaiDeclSrcProperties.SBMId };
		}
		// *************************************************************
		// FindObject
		// *************************************************************
		public override object FindObject(object[] key)
		{
			return ((IEdiDeclarationManager)_manager).GetDeclaration((string)key[0]);
		}
	}
}
