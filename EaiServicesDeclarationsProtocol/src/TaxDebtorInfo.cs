/*
 * Holds a tax debtor's id and name as unchecked strings, each null until set. Like
 * DeclarationInfo, it is serializable and exposed to COM with a fixed Guid and an AutoDual class
 * interface.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Eai.Services.Declarations.Protocol
{
	[ Serializable, Guid( "8AF71CE4-9B24-4fb0-B60F-F472D89567CE" ), ClassInterface( ClassInterfaceType.AutoDual ) ]
	public class TaxDebtorInfo
	{
		private	string	_taxDebtorId;

		private	string	_taxDebtorName;

		public	TaxDebtorInfo()
		{
		}

		public	string	TaxDebtorId
		{
			get
			{
				return _taxDebtorId;
			}
			set
			{
				_taxDebtorId = value;
			}

		}

		public	string	TaxDebtorName
		{
			get
			{
				return _taxDebtorName;
			}
			set
			{
				_taxDebtorName = value;
			}

		}

	}
}
