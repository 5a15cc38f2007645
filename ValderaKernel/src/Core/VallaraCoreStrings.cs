/*
 * Builds localized error texts that take parameters. Each method reads a format pattern from an
 * inherited resource property of VallaraCoreStringsBase and fills it with String.Format. Every
 * method here is static and keeps no state of its own. The only shared state is the base class's
 * resource manager and culture, so a culture set on the base changes the pattern that every method
 * here receives.
 */
using System;
using Valdera.Kernel.Domains;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// A wrapper class around class VallaraCoreStringsBase.
    /// 
    /// While class VallaraCoreStringsBase declares strongly-typed resources and maps them
    /// to localized literal strings through its ResourceManager, class
    /// VallaraCoreStrings overloads some string resources to add parameters.
    /// </summary>
    internal sealed class VallaraCoreStrings : VallaraCoreStringsBase
    {
        #region vectors

        /// <summary>
        /// The pattern is expected to hold the placeholders {0} and {1}. If the pattern uses a
        /// higher index than the two arguments supplied, String.Format throws FormatException. If
        /// the key is absent from the resource set, the pattern is null, and String.Format throws
        /// ArgumentNullException.
        /// </summary>
        internal static string StringParsingError(string expectedTerm, string expression)
        {
            // String.Format uses the current culture, not VallaraCoreStringsBase.Culture, so numbers
            // inside the message follow the thread culture.
            return String.Format(VallaraCoreStringsBase.StringParsingError, expectedTerm, expression);
        }

        #endregion

        #region variants

        internal static string VariantsDomainTypeMismatch(VallaraDomainDescriptorObject.DomainTypeEnum wrongDomainType, VallaraDomainDescriptorObject.DomainTypeEnum expectedDomainType)
        {
            // Both enum values are turned into display labels through
            // VallaraCSharpEnum.Domain.GetEnumLabel before formatting. The message therefore shows
            // those labels rather than the member names that ToString would give.
            return String.Format(VallaraCoreStringsBase.VariantsDomainTypeMismatch, 
                                 VallaraCSharpEnum.Domain.GetEnumLabel(wrongDomainType), 
                                 VallaraCSharpEnum.Domain.GetEnumLabel(expectedDomainType));
        }

        internal static string VariantsUseNullableProperty(string nameOfNullableProperty)
        {
            return String.Format(VallaraCoreStringsBase.VariantsUseNullableProperty, nameOfNullableProperty);
        }

        internal static string StringIsNotClosed(string expression)
        {
            return String.Format(VallaraCoreStringsBase.StringIsNotClosed, expression);
        }

        /// <summary>
        /// Precision is passed as argument {0} and scale as {1}, so the resource text decides the
        /// order in which they appear.
        /// </summary>
        internal static string InvalidPrecision(int precision, int scale)
        {
            return String.Format(VallaraCoreStringsBase.InvalidPrecision, precision, scale);
        }

        #endregion

        #region Domains

        public static string InvalidLength(int length)
        {
            return String.Format(VallaraCoreStringsBase.InvalidLength, length);

        }

        #endregion

        #region Properties

        /// <summary>
        /// An int argument binds to this long overload rather than the decimal one, because long
        /// converts implicitly to decimal. For example, NumberMustBeGreaterThanOrEqual(0) formats 0
        /// as a long.
        /// </summary>
        internal static string NumberMustBeGreaterThanOrEqual(long minValue)
        {
            return String.Format(VallaraCoreStringsBase.NumberMustBeGreaterThanOrEqual, minValue);
        }

        internal static string NumberMustBeGreaterThanOrEqual(decimal minValue)
        {
            return String.Format(VallaraCoreStringsBase.NumberMustBeGreaterThanOrEqual, minValue);
        }

        internal static string NumberMustBeLowerThanOrEqual(long maxValue)
        {
            return String.Format(VallaraCoreStringsBase.NumberMustBeLowerThanOrEqual, maxValue);
        }

        internal static string NumberMustBeLowerThanOrEqual(decimal maxValue)
        {
            return String.Format(VallaraCoreStringsBase.NumberMustBeLowerThanOrEqual, maxValue);
        }
        #endregion

        internal static string VallaraExceptionClientSideMessage(string messageFromServer)
        {
            return String.Format(VallaraCoreStringsBase.VallaraExceptionClientSideMessage, messageFromServer);
        }
    }
}
