/*
 * Models an unbounded set of bit indexes as an array of 32-bit words whose last word, always 0 or
 * -1, also stands for every higher bit. Each set operation reads past the end of the shorter array
 * by repeating its last word and builds a result of the longer length. It hands that result to the
 * private constructor, which trims repeated trailing words so the result has one shortest form.
 * IsEmpty and GetHashCode depend on that form. GetLastIndex and GetBitCount refuse sets whose
 * infinite tail holds the bit value asked for.
 */
using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
    /// <summary>
    /// Provides a represention of bit sets with an infinite number of bits.
    /// Warning : When a bitset is extended towards infinity, some errors may be occur when you try to determine the index of the last set bit or when try to count the number of set bits.
    /// </summary>
    [Serializable]
    public class VallaraBitSet : VallaraValue, IComparable
    {
        private const int BitsPerInt = 32;
        private const int BytesPerInt = 4;

        // Low index correspond to low order bits : 120 = [111 1000] =  indexes 3,4,5,6 => (1<<3)+(1<<4)+(1<<5)+(1<<6)
        // The binary representation MUST be shortest as possible, for constant representation of values
        private readonly int[] _ints;

        /// <summary>
        /// Builds the set holding only bit. For example, bit 35 lands in word 35/32 = 1 as 1
        /// &lt;&lt; 3 = 8, giving [0, 8, 0], where the extra word is the zero tail.
        /// </summary>
        public VallaraBitSet(int bit)
        {
            int bitCount = bit/BitsPerInt;
            _ints = new int[bitCount + 2];
            int val = 1 << (bit % BitsPerInt);
            _ints[bitCount] = val;
        }

        /// <summary>
        /// Caution : More time consumer that using GetBit(int ) method
        /// </summary>
        public VallaraBitSet(int start, int count)
        {
            int start_int = start/BitsPerInt;
            int last_int = (start + count)/BitsPerInt;

            // left_marker keeps bits from start % 32 upward and right_marker keeps bits below
            // (start + count) % 32. For start 3 and count 2 they are ~7 and 31, so the single word
            // is 24, holding bits 3 and 4.
            int left_marker = ~((1 << (start % BitsPerInt)) - 1);
            int right_marker = (1 << ((start + count) % BitsPerInt)) - 1;

            // When the end falls on a word boundary, right_marker is 0 and word last_int already
            // serves as the zero tail; otherwise one more zero word is added. For example, start 4
            // and count 28 give [~15, 0].
            _ints = new int[right_marker == 0 ? last_int + 1 : last_int + 2];
            if (start_int == last_int)
                _ints[start_int] = left_marker & right_marker;
            else
            {
                _ints[start_int] = left_marker;
                for (int i = start_int + 1; i < last_int; i++)
                    _ints[i] = -1;
                _ints[last_int] = right_marker;
            }
        }

        private VallaraBitSet(int[] ints)
        {
            int length = ints.Length;
            // Drops trailing words equal to the one before, keeping at least one, so [5, 0, 0]
            // becomes [5, 0]. When nothing is dropped the given array is kept without a copy, and
            // each caller here passes one it has just built.
            while (length > 1 && ints[length - 2] == ints[length - 1])
                length--;
            if (length == ints.Length)
                _ints = ints;
            else
            {
                _ints = new int[length];
                Array.Copy(ints, 0, _ints, 0, length);
            }

            VallaraCore.Assert(_ints[_ints.Length - 1] == 0 || _ints[_ints.Length-1] == -1);
        }

        public int GetLastIndex(bool val)
        {
                // A tail made of val means there is no last bit with that value.
                if (_ints[_ints.Length - 1] == (val ? -1 : 0)) throw new VallaraException("invalid call VallaraBitSet.LastIndex: bitset contains is extended with " + val + " values towards infinity");
                // Scans down from the top stored bit and returns -1 when no bit matches. Because
                // the tail differs from val, any match lies below it; for example, [24, 0] with
                // true stops at 4.
                int idx = _ints.Length*BitsPerInt - 1;
                while (idx >= 0 && this[idx] != val)
                    idx--;
                return idx;
        }

        public bool this[int i]
        {
            // Indexes past the stored words clamp to the tail word, whose bits are all equal, so
            // every high index reads the tail's value.
            get
            {
                // bits above MSB are supposed to be extended the value of last bit
                int iEntirety = Math.Min(i/BitsPerInt, _ints.Length - 1);
                int val = 1 << (i % BitsPerInt);
                return (_ints[iEntirety] & val) != 0;
            }
        }

        public VallaraBitSet Union(int bit)
        {
            return Union(new VallaraBitSet(bit));
        }

        public VallaraBitSet Union(VallaraBitSet bits)
        {
            // A shorter operand is extended by re-reading its last word. For example, [24, 0]
            // united with Full [-1] gives [-1, -1], which the private constructor trims to [-1].
            int[] res = new int[Math.Max(_ints.Length, bits._ints.Length)];
            for (int i = 0; i < res.Length; i++)
            {
                int ints = _ints[Math.Min(i, _ints.Length - 1)];
                int bitsInts = bits._ints[Math.Min(i, bits._ints.Length - 1)];

                int resInts = ints | bitsInts;
                res[i] = resInts;
            }

            return new VallaraBitSet(res);
        }

        public VallaraBitSet Inter(VallaraBitSet bits)
        {
            // Same word-wise walk with AND, so the result has an infinite tail only when both sets
            // have one.
            int[] res = new int[Math.Max(_ints.Length, bits._ints.Length)];
            for (int i = 0; i < res.Length; i++)
            {
                int ints = _ints[Math.Min(i, _ints.Length - 1)];
                int bitsInts = bits._ints[Math.Min(i, bits._ints.Length - 1)];

                int resInts = ints & bitsInts;
                res[i] = resInts;
            }

            // supprimer la traine
            return new VallaraBitSet(res);
        }

        public VallaraBitSet Minus(VallaraBitSet bits)
        {
            // Keeps the bits of this set that are not in bits; a -1 tail in bits clears every
            // higher bit of the result.
            int[] res = new int[Math.Max(_ints.Length, bits._ints.Length)];
            for (int i = 0; i < res.Length; i++)
            {
                int ints = _ints[Math.Min(i, _ints.Length - 1)];
                int bitsInts = bits._ints[Math.Min(i, bits._ints.Length - 1)];
                
                int resInts = ints & ~bitsInts;
                res[i] = resInts;
            }

            // supprimer la traine
            return new VallaraBitSet(res);
        }

        public VallaraBitSet Xor(VallaraBitSet bits)
        {
            // The result tail is -1 when exactly one operand has a -1 tail.
            int[] res = new int[Math.Max(_ints.Length, bits._ints.Length)];
            for (int i = 0; i < res.Length; i++)
            {
                int ints = _ints[Math.Min(i, _ints.Length - 1)];
                int bitsInts = bits._ints[Math.Min(i, bits._ints.Length - 1)];
                
                int resInts = ints ^ bitsInts;
                res[i] = resInts;
            }

            // supprimer la traine
            return new VallaraBitSet(res);
        }

        public VallaraBitSet Complement()
        {
            // Flipping every word, tail included, swaps a 0 tail and a -1 tail and keeps a
            // shortest array shortest; Full is built this way from Empty.
            int[] res = new int[_ints.Length];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = ~_ints[i];
            }

            // supprimer la traine
            return new VallaraBitSet(res);
        }

        public bool Contains(VallaraBitSet bits)
        {
            int maxLength = Math.Max(_ints.Length, bits._ints.Length);
            // Every word, tails included, must have each bit of bits also set here, so a set with
            // a -1 tail is contained only in another set with a -1 tail.
            for (int i = 0; i < maxLength; i++)
            {
                int ints = _ints[Math.Min(i, _ints.Length - 1)];
                int bitsInts = bits._ints[Math.Min(i, bits._ints.Length - 1)];
                if ((ints & bitsInts) != bitsInts)
                    return false;
            }

            return true;
        }


        public bool IsEmpty
        {
            // Relies on the shortest form, in which the empty set is exactly [0].
            get { return _ints.Length == 1 && _ints[0] == 0; }
        }

        /// <summary>
        /// Return the number of bits setted to val.
        /// Cannot be called if bits used to extend the last int is set to val
        /// </summary>
        public int GetBitCount(bool val)
        {
			// A tail of val would make the count infinite.
			if (_ints[_ints.Length - 1] == (val ? -1 : 0)) throw new VallaraException("invalid call VallaraBitSet.GetBitCount: bitset contains is extended with " + val + " values towards infinity");

            int count = 0;
            // The last word is the tail, which holds no bit equal to val, so it is skipped. For
            // example, [24, 0] counts 2 for true, and its complement [~24, -1] counts 32 - 30 = 2
            // for false.
            for (int i = 0; i < _ints.Length-1; i++)
                count += val ? _bitCount(_ints[i]) : BitsPerInt - _bitCount(_ints[i]);
            return count;
        }

        #region Count Bits

        private static readonly int[] _bitsInByte = _initBitsInByte();

        /// <summary>
        /// Table of set-bit counts for every byte value from 0 to 255.
        /// </summary>
        private static int[] _initBitsInByte()
        {
            int[] res = new int[256];
            for (int i = 0; i < res.Length; i++)
            {
                // count number of bits set to 1
                for (int b = 0; b < 8; b++)
                    res[i] += (i >> b) & 1;
            }
            return res;
        }

        private static int _bitCount(int val)
        {
            // Each shifted byte is masked with 0xff because >> on an int is arithmetic and would
            // carry sign bits into the index for negative words.
            return _bitsInByte[(val >> 0) & 0xff] +
                _bitsInByte[(val >> 8) & 0xff] +
                _bitsInByte[(val >> 16) & 0xff] +
                _bitsInByte[(val >> 24) & 0xff];
        }

        #endregion

        #region IComparable impl

        public int CompareTo(object obj)
        {
            VallaraBitSet val = obj as VallaraBitSet;
            // Any object that is not a VallaraBitSet, null included, orders below this set.
            if (val == null) return 1;

            // The lowest-index word that differs decides, with the shorter array extended by its
            // tail.
            int maxLength = Math.Max(_ints.Length, val._ints.Length);
            // We compare values from low order
            for (int i = 0; i < maxLength; i++)
            {
                int intsThis = _ints[Math.Min(i, _ints.Length - 1)];
                int intsVal = val._ints[Math.Min(i, val._ints.Length - 1)];

                unchecked
                {
                    // & -1 on an int leaves the value unchanged, so the widened values compare as
                    // signed ints, and a word with bit 31 set is below one without it.
                    Int64 leftVal = intsThis & -1;
                    Int64 rightVal = intsVal & -1;

                    if (leftVal < rightVal) return -1;
                    if (leftVal > rightVal) return 1;
                }
            }

            return 0;
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Uses the word-wise comparison with tail extension, so arrays that differ only in
            // repeated tail words still compare equal.
            return CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            // WARNING : GetHashCode cannot support variable length numbers
            int h = 0;
            // XOR of the stored words; equal sets in shortest form have equal arrays and so equal
            // hashes.
            for (int i = 0; i < _ints.Length; i++)
                h ^= _ints[i];
            return h;
        }

        public static readonly VallaraBitSet Empty = new VallaraBitSet(new int[] { 0 });
        /// <summary>
        /// Declared after Empty because it is computed from it, and static initializers run in text
        /// order; Full comes out as [-1].
        /// </summary>
        public static readonly VallaraBitSet Full = Empty.Complement();
    }
}
