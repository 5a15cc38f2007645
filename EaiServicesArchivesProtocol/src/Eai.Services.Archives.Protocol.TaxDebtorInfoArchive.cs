/*
 * Carries a tax debtor's id and name as serializable, COM-visible strings in an archive record;
 * both start null and accept any value unchecked.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.Archives.Protocol
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("8AF71CE4-B60F-9B24-4fb0-F472D89567CE")]
	[Serializable]
	public class TaxDebtorInfoArchive
	{
		private string _taxDebtorId;
		private string _taxDebtorName;

		public String TaxDebtorId
		{
			get { return _taxDebtorId; }
			set { _taxDebtorId = value; }
		}

		public String TaxDebtorName
		{
			get { return _taxDebtorName; }
			set { _taxDebtorName = value; }
		}
	}
}
