/*
 * Supplies the grid of status details, either as a sub-list under one declaration row or filled
 * with the details of many declarations through SetDeclarations. Each row is keyed by seven
 * values, which FindObject passes in order to the declaration manager to fetch the detail. The
 * icon rule mirrors the declaration one but tests fewer statuses and checks finality last.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Eai.Shell.Winform;
using Eai.Services.Declarations.Model.Declaration;
using Eai.Services.Declarations.Protocol;

namespace Eai.Services.Declarations.Desktop
{
	// *******************************************************************************
	// EaiStatusGridDataSource
	// *******************************************************************************
	public class EaiStatusGridDataSource : EaiGridDataSource
	{
		public EaiStatusGridDataSource(IEdiDeclarationManager manager) : base(typeof(Eai.Services.Declarations.Bizlog.Declaration.EdiStatusDetailObject), manager)
		{
			AddComputedField("IconIndex", typeof(int), new ComputeEaiGridPropertyValueDelegate(GetIconIndex));
		}
		
		public void SetDeclarations(System.Collections.IList src)
		{
			try
			{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				// The lookup table is cleared first so rows from an earlier call cannot be found
				// by key once the new list is set.
				_innerList.Clear();

				foreach (EdiDeclaration decl in src)
				{
					Valdera.Kernel.Collections.VallaraList<EdiStatusDetail> statusDetails = decl.StatusDetails;

					// for each EdiStatusDetails
					for (int i = 0; i < statusDetails.Count; i++)
					{
						// The key holds the seven GetIndexNames properties of the detail, and its
						// hash indexes the row in _innerList for later lookup.
						object[] key = GetIndexValue(statusDetails[i]);
						EaiGridRow row = CreateRow(key);
						list.Add(row);
						_innerList.Add(GetHashKey(key), row);
					}
				}
				// DataMember is cleared because the new source is the row list itself.
				this.DataSource = list;
				this.DataMember = null;
			}
			catch(Exception e)
			{
				// Any exception, such as a null entry in src, is logged at debug level and
				// swallowed; rows added to _innerList before it stay, while DataSource keeps its
				// previous value.
				VallaraLog.Debug(e);
			}
		}

		// *************************************************************
		// GetIconIndex
		// *************************************************************
		private object GetIconIndex(EaiGridRow r, string name)
		{
			// Unlike the purge grids, this cast assumes each row wraps an EdiStatusDetail.
			EdiStatusDetail detail = (EdiStatusDetail)r.UnderlyingObject;

			Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum status = detail.Status;
			bool finalStatus = detail.IsFinalStatus;

			// Zero is the fallback icon. Worked case: a detail with status StStopByUser that is
			// also final gets DeclarationStopByUserFlagIndex, because the final test is the last
			// branch and is reached only when no status test matched.
			int rtn = 0;

			if (status == Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.StParseMailError)
			{
				// flag99.ico
				rtn = EdiDesktopReferencesBase.DeclarationBearFlagIndex;
			}
			else if (status == Eai.Services.Declarations.Protocol.DeclarationBizlogStatusEnum.StRejectedByUser)
			{
				// flag3Error.ico
				rtn = EdiDesktopReferencesBase.DeclarationErrorFlagIndex;
			}
			else if (detail.IsEdiPortalStatus)
			{
				// drivepin.ico
				// flaggrey.ico
				if (finalStatus)
				{
					rtn = EdiDesktopReferencesBase.DeclarationFinalStatusWithActionIcon;
				}
				else
				{
					rtn = EdiDesktopReferencesBase.DeclarationCompositeStatusWithActionIcon;
				}
			}
			else if (detail.IsErrorStatus)
			{
				// flag3Error.ico
				rtn = EdiDesktopReferencesBase.DeclarationErrorFlagIndex;
			}
			else if (detail.Status == DeclarationBizlogStatusEnum.StApprovedByUser)
			{
				// flag7.ico
				rtn = EdiDesktopReferencesBase.DeclarationUserChoiceFlagIndex;
			}
			else if (detail.Status == DeclarationBizlogStatusEnum.StRequestCancel)
			{
				// flag3Error.ico
				rtn = EdiDesktopReferencesBase.DeclarationErrorFlagIndex;
			}
			else if (detail.Status == DeclarationBizlogStatusEnum.StStopByUser)
			{
				// flag6.ico
				rtn = EdiDesktopReferencesBase.DeclarationStopByUserFlagIndex;
			}
			else if (detail.Status == DeclarationBizlogStatusEnum.StDontSendByUser)
			{
				// flag7.ico
				rtn = EdiDesktopReferencesBase.DeclarationNoSendFlagIndex;
			}
			else if (detail.Status == DeclarationBizlogStatusEnum.StWaitUserChoice)
			{
				rtn = 11;
			}
			else if (detail.IsFinalStatus)
			{
				// flag2Final.ico
				rtn = EdiDesktopReferencesBase.DeclarationFinalReportSubmittedFlagIndex;
			}
			return rtn;
		}

		// *************************************************************
		// CreateSubList
		// *************************************************************
		public override EaiGridDataSource CreateSubList(EaiGridRow row, PropertyInfo pi)
		{
			// Status rows have no nested list.
			return null;
		}
		
		// *************************************************************
		// GetIndexNames
		// *************************************************************
		public override string[] GetIndexNames()
		{
			// The order here must match the argument order FindObject passes to GetStatusDetail.
			return new string[] {
				EaiDeclSrcProperties.DeclarationId,
				EaiDeclSrcProperties.TaxDebtorId, 
				EaiDeclSrcProperties.RecipientId,
				EaiDeclSrcProperties.FacilityId,
				EaiDeclSrcProperties.PeriodBegin,
				EaiDeclSrcProperties.PeriodEnd, 
				EaiDeclSrcProperties.StatusId };
		}
		// *************************************************************
		// FindObject
		// *************************************************************
		public override object FindObject(object[] key)
		{
			// Key positions 4 and 5 are cast to VallaraDate, so the key must hold dates there, not
			// strings.
			return ((IEdiDeclarationManager)_manager).GetStatusDetail((string)key[0], (string)key[1], (string)key[2], (string)key[3], (Valdera.Kernel.DateTime.VallaraDate)key[4], (Valdera.Kernel.DateTime.VallaraDate)key[5], (string)key[6]);
		}
	}
}
