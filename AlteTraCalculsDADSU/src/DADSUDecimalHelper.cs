/*
 * Formats decimals as strings with a fixed number of decimals and parses strings back. Parsing
 * returns null, or -1 in the non-nullable variant, when no attempt succeeds.
 */
using System;
using System.Globalization;

namespace AlteTra.CalculsDADSU.Cahier
{
    public abstract class DADSUDecimalHelper
    {
        public static string DecimalToString(decimal decimalValue)
        {
            return DecimalToString(decimalValue, 0);
        }

        public static string DecimalToString(decimal decimalValue, int nbDecimales)
        {
            decimal result = AlteTra.Outils.PaieOutils.ArrondiDecimales(decimalValue, nbDecimales);

            // Rounds first through ArrondiDecimales, then pads with a "0.00…" pattern; for
            // example, 2 decimals gives "0.00" under DadsuCultureInfo. With zero or negative
            // nbDecimales, the plain ToString uses the current culture.
            if (nbDecimales > 0)
                return result.ToString("0." + new string('0', nbDecimales), CultureInfoHelper.DadsuCultureInfo);
            

            return result.ToString();
        }

        public static string NullableDecimalToString(decimal? decimalValue)
        {
            return NullableDecimalToString(decimalValue, 0);
        }

        public static string NullableDecimalToString(decimal? decimalValue, int nbDecimales)
        {
            if (!decimalValue.HasValue)
                return null;

            return DecimalToString(decimalValue.Value, nbDecimales);
        }

        public static decimal? StringToNullableDecimal(String decimalString)
        {
            decimal value;
            // Tries DadsuCultureInfo with NumberStyles.Number first, then falls back to the
            // current culture's default parse.
            if (Decimal.TryParse(decimalString, NumberStyles.Number, CultureInfoHelper.DadsuCultureInfo, out value))
                return value;
            if (Decimal.TryParse(decimalString, out value))
                return value;
        
            return null;
        }

        public static decimal StringToDecimal(String decimalString)
        {
            decimal? result = StringToNullableDecimal(decimalString);
            // A failed parse and a parsed "-1" both return -1.
            if (result != null)
                return result.Value;
            else
                return -1;
        }
    }
}
