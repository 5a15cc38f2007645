/*
 * Exposes a fixed set of core strings as public static members. Each one returns the same-named
 * member of VallaraCoreStringsBase or, for the messages that take arguments, of
 * VallaraCoreStrings.
 */
namespace Valdera.Kernel.Core
{
    public sealed class VallaraCoreStringsPublic
    {
        public static string DecimalSeparator
        {
            get { return VallaraCoreStringsBase.DecimalSeparator; }
        }

        public static string ThousandsSeparator
        {
            get { return VallaraCoreStringsBase.ThousandsSeparator; }
        }

        public static string InvalidLength(int length)
        {
            return VallaraCoreStrings.InvalidLength(length);
        }

        public static string InvalidNumberFormat
        {
            get { return VallaraCoreStringsBase.InvalidNumberFormat; }
        }

        /// <summary>
        /// Precision and scale are forwarded in the same order.
        /// </summary>
        public static string InvalidPrecision(int precision, int scale)
        {
            return VallaraCoreStrings.InvalidPrecision(precision, scale);
        }

		public static string Unit
		{
            get { return VallaraCoreStringsBase.Unit; }
		}
    }
}
