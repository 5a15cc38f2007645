namespace Valdera.Kernel.Money
{
    /// <summary>
    /// Texts of amounts in discounts and taxes.
    /// </summary>
    internal static class VallaraMoneyStrings
    {
        /// <summary>An amount for each unit: "2.50 € / unit".</summary>
        internal static string PerUnit(VallaraAmount amount)
        {
            return amount + " / unit";
        }

        /// <summary>A special price, marked incl. VAT or excl. VAT when that is known.</summary>
        internal static string SpecialPrice(VallaraAmount amount, bool? priceInclVAT)
        {
            string s = "special price " + amount;
            if (priceInclVAT == true)
                return s + " incl. VAT";
            if (priceInclVAT == false)
                return s + " excl. VAT";
            return s;
        }
    }
}
