/*
 * Groups HistoriqueInfo entries into one array so they pass as a single serializable, COM-visible
 * object. The setter keeps the caller's own array, and the property is null until it is assigned.
 */
using System;
using System.Runtime.InteropServices;
namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de HistoriquesInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("873F8027-73CD-458a-9A11-4A2C99FD18A3")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HistoriquesInfo
	{
		private HistoriqueInfo[] _listHistorique;
		public HistoriquesInfo()
		{
		}
		public HistoriqueInfo[] ListHistorique
		{
			get
			{
				return _listHistorique;
			}
			set
			{
				_listHistorique=value;
			}
		}
	}
}
