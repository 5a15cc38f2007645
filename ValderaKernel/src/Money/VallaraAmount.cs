using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Money
{
    /// <summary>
    /// An amount of money: a value, held as decimal or as double like VallaraTax and
    /// VallaraDiscount, and its currency (null when unknown).
    /// </summary>
    [Serializable]
    public sealed class VallaraAmount : VallaraValue, VallaraScriptable
    {
        private readonly decimal _decimalValue;
        private readonly double _doubleValue;
        private readonly bool _isDecimal;
        private readonly VallaraCurrency _currency;
        [NonSerialized]
        private readonly VallaraTransactable _instance;

        public VallaraAmount(decimal value, VallaraCurrency currency)
        {
            _decimalValue = value;
            _isDecimal = true;
            _currency = currency;
        }

        public VallaraAmount(VallaraCurrency currency, double value)
        {
            _doubleValue = value;
            _currency = currency;
        }

        /// <summary>An amount read from a property of instance; no currency is attached.</summary>
        public VallaraAmount(decimal value, VallaraTransactable instance)
        {
            _decimalValue = value;
            _isDecimal = true;
            _instance = instance;
        }

        public decimal DecimalValue
        {
            get { return _isDecimal ? _decimalValue : new decimal(_doubleValue); }
        }

        public double DoubleValue
        {
            get { return _isDecimal ? decimal.ToDouble(_decimalValue) : _doubleValue; }
        }

        public VallaraCurrency Currency
        {
            get { return _currency; }
        }

        /// <summary>The object whose property holds the amount, or null.</summary>
        public VallaraTransactable Instance
        {
            get { return _instance; }
        }

        public override bool Equals(object obj)
        {
            VallaraAmount that = obj as VallaraAmount;
            return that != null && DecimalValue == that.DecimalValue && ReferenceEquals(_currency, that._currency);
        }

        public override int GetHashCode()
        {
            return DecimalValue.GetHashCode() + (_currency == null ? 0 : _currency.GetHashCode());
        }

        /// <summary>The value with the currency's decimals (2 without currency), then its symbol: "1,234.50 €".</summary>
        public override string ToString()
        {
            int prec = _currency == null ? 2 : _currency.DecimalPrecision;
            string s = VallaraDecimal.Format(DecimalValue, prec, null);
            return _currency == null ? s : s + " " + _currency.Symbol;
        }
    }
}
