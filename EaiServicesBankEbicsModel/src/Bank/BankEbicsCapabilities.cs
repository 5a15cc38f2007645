/*
 * Lazily fetches the EBICS capabilities object from the capabilities manager on first read of
 * Instance and caches it in a static field; the private constructor prevents instances.
 */
using Valdera.Kernel.Core;

namespace Eai.Services.BankEbics.Model.Bank
{
	public sealed class BankEbicsCapabilities
	{
		private static BkEBankEbicsCapabilities _capabilities;

		private BankEbicsCapabilities() 
		{}

		public static BkEBankEbicsCapabilities Instance
		{
			get
			{
			    // If the manager returns null, the cached field stays null and the lookup is
			    // repeated on the next read.
			    if (_capabilities == null) {
			        _capabilities = (BkEBankEbicsCapabilities)VallaraCapabilitiesManager.GetCapabilities(typeof(BkEBankEbicsCapabilities));
			    }
			    return _capabilities;
			}
		}
	}
}
