/*
 * Holds three bank identification strings as a serializable, COM-visible data holder with a fixed
 * GUID and no logic.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Description résumée de BankEbicsInfo
	/// </summary>
	[Serializable]
	[GuidAttribute("4c32df2e-6405-8480-bc5d-4f95468c8c39")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class BankEbicsInfo
	{
		/// <summary>
		/// Each property reads and writes its field directly, so null or empty values pass through
		/// unchecked.
		/// </summary>
		private string _nombanque;
		private string _codeBanque;
		private string _codeBic;
		public BankEbicsInfo()
		{
		}
		public string NomBanque 
		{
			get
			{
				return _nombanque;
			
			}
			set
			{
				_nombanque =value;
			}
		}
		public string CodeBanque
		{
			get
			{
				return _codeBanque;
			}
			set
			{
				_codeBanque =value;
			}
		} 
		
		public string CodeBic
		{
			get
			{
				return _codeBic;
			}
			set
			{
				_codeBic =value;
			}
		}

	}
}
