/*
 * Looks up currencies by ISO code or by transactable instance, exposes a pivot currency, and
 * converts amounts as of a given date.
 */
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Money
{
	public interface VallaraCurrenciesManager
	{
		VallaraCurrency PivotCurrency { get; }
		VallaraCurrency GetCurrencyByIsoCode(string isoCode);
		VallaraAmount ConvertedTo(VallaraAmount amount, VallaraCurrency currency, VallaraDate date);
		VallaraCurrency GetCurrency(VallaraTransactable instance);
	}
}
