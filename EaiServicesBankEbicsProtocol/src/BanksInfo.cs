/*
 * Wraps an array of BankInfo so a list of banks travels as one serializable, COM-visible object.
 * The array is null until it is set.
 */
using System;
using System.Runtime.InteropServices;
namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de BanksInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("37A65CF8-1CD4-427a-A6F2-12DC2A806A2E")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class BanksInfo
	{
		private BankInfo[] _listBankInfo;

		public BanksInfo()
		{
		}

		public BankInfo[] ListBankInfo
		{
			get
			{
				return _listBankInfo;
			}
			set 
			{
				_listBankInfo = value;
			}
		}
	}
}
