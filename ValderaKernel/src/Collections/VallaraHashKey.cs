/*
 * Builds hash keys from value arrays: strings are uppercased and null becomes a shared
 * placeholder, one value is the key itself, and several are wrapped so that equality and hashing
 * compare element by element.
 */
using System;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Collections
{
    public sealed class VallaraHashKey : VallaraValue
    {
        private readonly object[] _values;

        private VallaraHashKey(
            object[] values)
        {
            this._values = values;
        }

        public override int GetHashCode()
        {
            return VallaraArray.ValuesHashCode(this._values);
        }

        public override bool Equals(object obj)
        {
            VallaraHashKey that = obj as VallaraHashKey;
            if (that == null) return false;
            return VallaraArray.AreValuesEqual(this._values, that._values);
        }

        public static object Normalize(object val)
        {
            string stringVal = val as string;
            // Uppercasing makes string keys case-insensitive, so "abc" and "ABC" give the same
            // key.
            if (stringVal != null) return stringVal.ToUpper();
            // Null is replaced because Hashtable rejects null keys.
            return (val ?? VallaraObject.NullPlaceholder);
        }

        public static object Make(
                        object[] values)
        {
            // A single value is used directly as the key, without a wrapper, so callers get a
            // string or boxed value rather than VallaraHashKey.
            if (values.Length == 1) return VallaraHashKey.Normalize(values[0]);
            object[] normVals = new object[values.Length];
            for (int i=0; i<values.Length; i++)
            {
                normVals[i] = VallaraHashKey.Normalize(values[i]);
            }
            return new VallaraHashKey(normVals);
        }

        /// <summary>
        /// Computes the local key.
        /// </summary>
        internal static object BuildLocalKey(
            VallaraBaseObject.Factory factory,
            object[] valuesOfPK)
        {
            // A Guid key is used as-is, without normalizing it or adding the factory name.
            if (factory.UseGuidAsPK) return valuesOfPK[0]; // optimisation for guids
            object[] combinedPK = new object[valuesOfPK.Length + 1];
            // The factory name prefix keeps equal primary keys of different factories apart, e.g.
            // Name "Order" with key {5} gives the key {"ORDER", 5}.
            combinedPK[0] = factory.Name;
            Array.Copy(valuesOfPK, 0, combinedPK, 1, valuesOfPK.Length);
            return VallaraHashKey.Make(combinedPK);
        }
    }
}
