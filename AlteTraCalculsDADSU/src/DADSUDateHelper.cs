/*
 * Converts DADS-U date strings between the raw eight-character form, the display form with
 * slashes, DateTime and DateTime?, and compares them. Parsing uses the short date pattern of
 * CultureInfoHelper.DadsuCultureInfo. IsDateStringValid gates StringToNullableDateTime, so
 * ParseExact is reached only for strings already known to parse. The DateTime conversions and the
 * comparison all go through those two methods.
 */
using System;
using System.Text.RegularExpressions;

namespace AlteTra.CalculsDADSU.Cahier
{
    public abstract class DADSUDateHelper
    {
        /// <summary>
        /// Splits an eight-character string into groups of 2, 2 and 4; for example "31122010"
        /// becomes "31/12/2010". Only the length is checked, not whether the characters are digits.
        /// </summary>
        public static string AfficheDate(string date)
        {
            if (string.IsNullOrEmpty(date) || date.Length != 8)
                return null;

            return string.Format("{0}/{1}/{2}", date.Substring(0, 2), date.Substring(2, 2), date.Substring(4, 4));
        }

        public static string NullableDateTimeToString(DateTime? date)
        {
            if (!date.HasValue)
                return null;

            return date.Value.ToString("d", CultureInfoHelper.DadsuCultureInfo);
        }

        /// <summary>
        /// Removes slashes, then matches the result against regExp. On a mismatch it returns the
        /// caller's previousDate, so an invalid edit leaves the old value in place.
        /// </summary>
        public static string DateLibreToString(string date, string previousDate, string regExp)
        {
            if (string.IsNullOrEmpty(date)) 
                return null;
            date = date.Replace("/", "");

            if (Regex.Match(date, regExp).Success == false)
                return previousDate;
            return date;
        }

        public static DateTime? StringToNullableDateTime(String date)
        {
            if (IsDateStringValid(date))
            {
                return DateTime.ParseExact(date, CultureInfoHelper.DadsuCultureInfo.DateTimeFormat.ShortDatePattern, CultureInfoHelper.DadsuCultureInfo);
            }

            return null;
        }

        public static string StringToDateLibre(String date, string regExp)
        {
            // Unlike DateLibreToString, slashes are not removed first.
            if (date == null)
                return null;
            if (Regex.Match(date, regExp).Success == false)
                return null;
            return AfficheDate(date);
        }

        /// <summary>
        /// Invalid or empty input gives DateTime.MinValue rather than an exception.
        /// </summary>
        public static DateTime StringToDateTime(String date)
        {
            DateTime? result = StringToNullableDateTime(date);
            if (result != null)
                return result.Value;
            else
                return DateTime.MinValue;
        }

        public static bool IsDateStringValid(string date)
        {
            try
            {
                if (string.IsNullOrEmpty(date))
                    return false;

                DateTime dateCreee;
                if (DateTime.TryParseExact(date, CultureInfoHelper.DadsuCultureInfo.DateTimeFormat.ShortDatePattern, CultureInfoHelper.DadsuCultureInfo, System.Globalization.DateTimeStyles.None, out dateCreee))
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Null or invalid dates sort before valid ones, and two unparseable strings compare equal.
        /// For example, an invalid x and a valid y give -1.
        /// </summary>
        public static int CompareStringDateTime(String x, String y)
        {
            DateTime? nullableDateX = StringToNullableDateTime(x);
            DateTime? nullableDateY = StringToNullableDateTime(y);

            if (nullableDateX == nullableDateY)
                return 0;

            if (nullableDateX == null && nullableDateY != null)
                return -1;

            if (nullableDateX != null && nullableDateY == null)
                return 1;

            return DateTime.Compare(nullableDateX.Value, nullableDateY.Value);
        }

        public static bool DateX_GreaterThan_DateY(string x, string y)
        {
            return CompareStringDateTime(x, y) > 0;
        }
    }
}
