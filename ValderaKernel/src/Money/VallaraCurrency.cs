/*
 * A scriptable currency with codes, decimal precision, a conversion rate as both decimal and
 * double, and a link to its manager.
 */
namespace Valdera.Kernel.Money
{
    public interface VallaraCurrency : Valdera.Kernel.Core.VallaraScriptable
    {
		string IsoCode { get; }
		string Name { get; }
		string Symbol { get; }
		int DecimalPrecision { get; }
		decimal ConversionRate { get; }
		double DoubleConversionRate { get; }
		VallaraCurrenciesManager CurrenciesManager { get; }
    }
}
