/*
 * Sealed, instantiable string-resource class that adds only a public constructor to its base.
 */
using System.Resources;

namespace Eai.Services.BankEbics.Model.Bank
{
	public sealed class BkEBankStrings : BkEBankBaseStrings
	{
		public BkEBankStrings()
		{
		}
	}
}
