/*
 * Represents a discount as a mode plus one value, stored either as a decimal or as a double, with
 * an optional currency. Each constructor fills only the fields its arguments carry. The private
 * tests on which field is nonzero decide which representation the value getters, AmountValue and
 * the Percent formatting read. Equality and hashing work on the raw fields, not on converted
 * values. Formatting picks a text per mode, and the static helpers join a collection of discounts
 * with " + ", passing an optional VAT flag through to the new-price text.
 */
using System;
using System.Collections.ObjectModel;

using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Money {
    [Serializable]
    public sealed class VallaraDiscount : VallaraValue, VallaraScriptable {
        public static readonly VallaraDomain DefaultDomain = VallaraDomain.ForType(typeof (VallaraDiscount));
        public enum ModeEnum {
            Percent = 1,
            AmountPerUnit,
            FixedAmount,
            NewPrice
        }

        private readonly ModeEnum _mode;
        private readonly double _doubleValue;
        /// <summary>
        /// The double constructors leave this at zero, so a nonzero value here with a zero double
        /// marks a decimal-built discount. For example, (Percent, 10.5m) leaves the double at 0,
        /// and DecimalValue returns 10.5 without conversion.
        /// </summary>
        private readonly decimal _decimalValue;
        private readonly VallaraCurrency _currency;

        public VallaraDiscount(ModeEnum mode, decimal val) {
            _mode = mode;
            _decimalValue = val;
        }

        public VallaraDiscount(ModeEnum mode, decimal decimalValue, VallaraCurrency currency) {
            _mode = mode;
            _decimalValue = decimalValue;
            _currency = currency;
        }

        public VallaraDiscount(ModeEnum mode, double val) {
            _mode = mode;
            _doubleValue = val;
            _decimalValue = 0;
        }

        public VallaraDiscount(ModeEnum mode, double val, VallaraCurrency currency) {
            _mode = mode;
            _doubleValue = val;
            _decimalValue = 0;
            _currency = currency;
        }

        public VallaraDiscount(ModeEnum mode, VallaraAmount amount) {
            // Percent is refused because a percent carries no currency amount. Both
            // representations and the currency are copied from the amount.
            VallaraCore.Assert(mode != ModeEnum.Percent);
            _mode = mode;
            _doubleValue = amount.DoubleValue;
            _decimalValue = amount.DecimalValue;
            _currency = amount.Currency;
        }

        private bool _computeInDecimal() {
            // This is false when both fields are zero, so a zero discount is read through the
            // conversion path and yields 0 either way.
            return _doubleValue == 0 && _decimalValue != 0;
        }

        /// <summary>
        /// Mirror of the decimal test. When both fields are nonzero (built from a VallaraAmount
        /// carrying both), neither test holds, so DecimalValue converts the double and DoubleValue
        /// converts the decimal.
        /// </summary>
        private bool _computeInDouble() {
            return _decimalValue == 0 && _doubleValue != 0;
        }

        public ModeEnum Mode {
            get { return _mode; }
        }

        public decimal DecimalValue {
            get { return _computeInDecimal() ? _decimalValue : new decimal(_doubleValue); }
        }

        public double DoubleValue {
            get { return _computeInDouble() ? _doubleValue : decimal.ToDouble(_decimalValue); }
        }

        public VallaraCurrency Currency {
            get { return _currency; }
        }

        public VallaraAmount AmountValue {
            get {
                // This is the same guard as in the amount constructor. HasAmountValue lets callers
                // test for it first instead of tripping the assert.
                VallaraCore.Assert(_mode != ModeEnum.Percent);
                return _computeInDecimal() ? new VallaraAmount(_decimalValue, _currency) : new VallaraAmount(_currency, _doubleValue);
            }
        }

        public bool HasAmountValue() {
            return _mode != ModeEnum.Percent;
        }

        public override bool Equals(object obj) {
            VallaraDiscount that = obj as VallaraDiscount;
            if (that == null) {
                return false;
            }
            else {
                // Stored fields are compared, so (FixedAmount, 5m) and (FixedAmount, 5.0) are
                // unequal: the first holds 5 in the decimal field, the second in the double field.
                return _mode == that._mode && _doubleValue == that._doubleValue && _decimalValue.Equals(that._decimalValue) && _currency == that._currency;
            }
        }

        public override int GetHashCode() {
            // The double part is scaled by 100 and truncated, so 12.345 contributes 1234. Equal
            // discounts have equal fields and therefore equal hashes.
            return (int)_mode + _decimalValue.GetHashCode() + (int)(_doubleValue * 100) + (_currency == null ? 0 : _currency.GetHashCode());
        }

        public override string ToString() {
            return ToStringWithVATFlag(null);
        }

        private string ToStringWithVATFlag(bool? priceInclVAT) {
            // A discount whose fields are both zero prints as empty text in every mode.
            if (_doubleValue == 0 && _decimalValue == 0) {
                return "";
            }
            else {
                switch (_mode) {
                    case ModeEnum.Percent:
                        return _computeInDecimal() ? VallaraDecimal.PercentFormat(_decimalValue) : VallaraDouble.PercentFormat(_doubleValue);
                    case ModeEnum.AmountPerUnit:
                        return VallaraMoneyStrings.PerUnit(AmountValue);
                    case ModeEnum.FixedAmount:
                        return AmountValue.ToString();
                    case ModeEnum.NewPrice:
                        return VallaraMoneyStrings.SpecialPrice(AmountValue, priceInclVAT);
                    default:
                        return "";
                }
            }
        }

        public static string ToString(VallaraDiscount discount) {
            return discount == null ? "" : discount.ToString();
        }

        public static string ToString(Collection<VallaraDiscount> discounts) {
            return ToString(discounts, null);
        }

        /// <summary>
        /// Null entries are skipped, and the separator is added only once some text has already
        /// been produced.
        /// </summary>
        public static string ToString(Collection<VallaraDiscount> discounts, bool? priceInclVAT) {
            if (discounts == null) return "";
            string str = "";
            for (int i = 0; i < discounts.Count; i++) {
                VallaraDiscount discount = discounts[i];
                if (discount != null) {
                    if (!String.IsNullOrEmpty(str)) str += " + ";
                    if (priceInclVAT.HasValue) {
                        str += discount.ToStringWithVATFlag(priceInclVAT);
                    }
                    else {
                        str += discount.ToString();
                    }
                }
            }
            return str;
        }
    }
}
