/*
 * Represents sets of points on an ordered line of a value type T. A VallaraLineRegion stores
 * ascending boundary points plus a flag saying whether the stretch below the first boundary is
 * inside; each boundary flips membership, and a point equal to a boundary takes the state after
 * it, so a pair beg, end stands for [beg, end). Union, intersection, difference and symmetric
 * difference share one merge walk over both boundary arrays, driven by a truth table. Containment
 * and intersection tests between regions are built on intersection, and VallaraLineInterval is the
 * beg/end pair used to build regions and report their pieces.
 */
using System;
using System.Text;

using Valdera.Kernel.Core;

namespace Valdera.Kernel.Quantities
{
	public class VallaraLineInterval<T>: VallaraValue where T : struct, IComparable<T>
	{
		readonly T _beg;
		readonly T _end;

		public VallaraLineInterval(T beg, T end) {
			_beg = beg;
			_end = end;
		}

		public bool IsEmpty {
			get {
				// An interval is empty when end is not after beg, so (3, 3) and (5, 2) are both
				// empty.
				return _end.CompareTo(_beg) <= 0;
			}
		}

		public T Beg {
			get {
				return _beg;
			}
		}

		public T End {
			get {
				return _end;
			}
		}

		public override bool Equals(Object obj) {
			var val = obj as VallaraLineInterval<T>;
			if (val == null)
				return false;

			return (val._beg.CompareTo(_beg) == 0 &&
				val._end.CompareTo(_end) == 0);
		}

		public override int GetHashCode() {
			return _beg.GetHashCode() + _end.GetHashCode();
		}
	}

	/// <summary>
	/// A numeric line partitioned into distinct in-intervals and out-intervals.
	/// </summary>
	public sealed class VallaraLineRegion<T>: VallaraValue where T : struct, IComparable<T>
	{
		#region -- Class data members ---------------------------------------------------

		/// <summary>
		/// True when the points below the first boundary, toward minus infinity, belong to the
		/// region.
		/// </summary>
		readonly bool _startInside;
		readonly T[] _xs;

		static T[] EmptyArray = new T[0];

		#endregion -- Class data members ------------------------------------------------

		#region -- Statics ------------------------------------------------------------
		#region Op enum

		class Op
		{
			/// <summary>
			/// These values are row indexes into the first dimension of _truthTable, so they must
			/// stay in the same order as its rows.
			/// </summary>
			internal const int Union = 0;
			internal const int Inter = 1;
			internal const int Xor = 2;
			internal const int Minus = 3;

			Op() {}
		}
		#endregion

		/*               Union  Inter  Xor  Minus
		 *    0   0      0      0      0    0
		 *    0   1      1      0      1    0
		 *    1   0      1      0      1    1
		 *    1   1      1      1      0    0
		 */
		static readonly int[][][] _truthTable = {
			new[] { new[] { 0, 1 }, new[] { 1, 1 } },
			new[] { new[] { 0, 0 }, new[] { 0, 1 } },
			new[] { new[] { 0, 1 }, new[] { 1, 0 } },
			new[] { new[] { 0, 0 }, new[] { 1, 0 } }
		};

		public static readonly VallaraLineRegion<T> Empty = new VallaraLineRegion<T>(EmptyArray, false);
		public static readonly VallaraLineRegion<T> Full = new VallaraLineRegion<T>(EmptyArray, true);

		#endregion Statics

		#region Constructors
		#region Primary constructors

		public VallaraLineRegion(T beg, T end) {
			_startInside = false;
			// A reversed or zero-length pair gives no boundaries, so (4, 2) yields the empty
			// region.
			_xs = beg.CompareTo(end) < 0 ? new[] {beg, end} : EmptyArray;
			_checkInvariant();
		}

		public VallaraLineRegion(VallaraLineInterval<T> interval): this(interval.Beg, interval.End) {}

		/// <summary>
		/// Copies each Beg and End in the order given, so the boundary array is ascending only if
		/// the caller passes nonempty, sorted, non-overlapping intervals.
		/// </summary>
		public VallaraLineRegion(VallaraLineInterval<T>[] intervals) {
			_startInside = false;
			_xs = new T[intervals.Length*2];
			for (var ix=0; ix<intervals.Length; ix++) {
				var di = intervals[ix];
				_xs[2*ix] = di.Beg;
				_xs[2*ix + 1] = di.End;
			}
			_checkInvariant();
		}

		/// <summary>
		/// Stores the given array itself, so it must already be ascending and must not be changed
		/// afterwards.
		/// </summary>
		public VallaraLineRegion(T[] xs, Boolean startInside) {
			_xs = xs;
			_startInside = startInside;
			_checkInvariant();
		}

		void _checkInvariant() {
		}

		#endregion Primary constructors
		#endregion Constructors

		#region Overrides

		/// <summary>
		/// An in-stretch prints as "[a,b[ " and an unbounded end prints with infinity. For example,
		/// {2, 5} with the flag clear gives "[2,5[ ", and {3} with the flag set gives "]-inf,3[ ".
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder();
			var inside = _startInside;
			if (inside)
				sb.Append("]-inf,");
			for (var ix = 0; ix < _xs.Length; ix++) {
				sb.Append(inside ? "" : "[");
				sb.Append(_xs[ix]);
				sb.Append(inside ? "[ " : ",");
				inside = !inside;
			}
			if (inside)
				sb.Append("+inf[");
			return "" + sb;
		}

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			return Equals(obj as VallaraLineRegion<T>);
		}

		/// <summary>
		/// Equality is a comparison of representations: the flag and each boundary in turn.
		/// Boundaries written by _combine are always ones where membership changes.
		/// </summary>
		public bool Equals(VallaraLineRegion<T> lr) {
			if ((object) lr == null)
				return false;
			if (!(_startInside == lr._startInside))
				return false;
			if (!(_xs.Length == lr._xs.Length))
				return false;
			for (var ix = 0; ix < _xs.Length; ix++) {
				if (_xs[ix].CompareTo(lr._xs[ix]) != 0)
					return false;
			}
			return true;
		}

		public override int GetHashCode() {
			var hc = _startInside ? 1 : 0;
			for (var ix = 0; ix < _xs.Length; ix++)
				hc += _xs[ix].GetHashCode();
			return hc;
		}

		#endregion Overrides

		#region -- Operator overloads ------------------------------------------------

		/// <summary>
		/// The binary operators call an instance method on r1, so a null left operand throws
		/// NullReferenceException.
		/// </summary>
		public static VallaraLineRegion<T> operator +(VallaraLineRegion<T> r1, VallaraLineRegion<T> r2) {
			return r1.Union(r2);
		}

		public static VallaraLineRegion<T> operator -(VallaraLineRegion<T> r1, VallaraLineRegion<T> r2) {
			return r1.Minus(r2);
		}

		public static VallaraLineRegion<T> operator *(VallaraLineRegion<T> r1, VallaraLineRegion<T> r2) {
			return r1.Inter(r2);
		}

		public static VallaraLineRegion<T> operator ^(VallaraLineRegion<T> r1, VallaraLineRegion<T> r2) {
			return r1.Xor(r2);
		}

		public static VallaraLineRegion<T> operator -(VallaraLineRegion<T> r) {
			return r.Complement();
		}

		public static Boolean operator ==(VallaraLineRegion<T> r1, VallaraLineRegion<T> r2) {
			return object.ReferenceEquals(r1, r2) || ((object) r1 != null && r1.Equals(r2));
		}

		public static Boolean operator !=(VallaraLineRegion<T> r1, VallaraLineRegion<T> r2) {
			return !(r1 == r2);
		}

		#endregion -- Operator overloads -----------------------------------------------

		#region -- Properties ---------------------------------------------------------------

		#region Standard flags

		public Boolean IsEmpty {
			get {
				return !_startInside && _xs.Length == 0;
			}
		}

		public Boolean IsFull {
			get {
				return _startInside && _xs.Length == 0;
			}
		}

		#endregion Standard flags
		#region 'Intervals' flags

		Boolean _isSetOfIntervals() {
			// Compliment flag is always clear
			// Must have pairs of values in ascending order
			return !_startInside && _xs.Length % 2 == 0;
		}

		public VallaraLineInterval<T>[] Intervals {
			get {
				// Only a region that starts outside and has an even number of boundaries can be
				// split up, and each pair at positions 2k, 2k+1 becomes one interval.
				VallaraCore.Assert(_isSetOfIntervals());

				var arry = new VallaraLineInterval<T>[_xs.Length/2];
				for (var ix=0; ix<arry.Length; ix++)
					arry[ix] = new VallaraLineInterval<T>(_xs[2 * ix], _xs[2 * ix + 1]);
			
				return arry;
			}
		}

		#endregion -- 'Intervals' flags ------------------------------------------------

		#endregion -- Properties -------------------------------------------------------

		#region Contains operations

		/// <summary>
		/// Flips membership at each boundary not above val. With boundaries {2, 5} and the flag
		/// clear, 2 is inside and 5 is outside.
		/// </summary>
		public Boolean Contains(T val) {
			// The 'contains' operation is an invariant and so can be implemented without copying
			var inside = _startInside;
			for (var ix = 0; ix < _xs.Length; ix++) {
				if (_xs[ix].CompareTo(val) > 0)
					break;
				inside = !inside;
			}
			return inside;
		}

		public Boolean Contains(VallaraLineInterval<T> interval) {
			return (interval.IsEmpty || Contains(new VallaraLineRegion<T>(interval)));
		}

		public Boolean Contains(VallaraLineRegion<T> r) {
			// Subset test: r lies inside this region when intersecting with this region leaves r
			// unchanged.
			return Inter(r).Equals(r);
		}

		#endregion Contains operations

		#region Intersects operations

		public Boolean Intersects(VallaraLineInterval<T> interval) {
			return (!interval.IsEmpty && Intersects(new VallaraLineRegion<T>(interval)));
		}

		public Boolean Intersects(VallaraLineRegion<T> r) {
			return !Inter(r).IsEmpty;
		}

		#endregion Intersects operations

		#region Combine related methods

		static VallaraLineRegion<T> _combine(int op, VallaraLineRegion<T> r1, VallaraLineRegion<T> r2) {
			// In principle, there should be no need for range checking etc here.
			// We walk the arrays, consuming one or two values at a time, setting
			// their membership in a flip flop mode as we encounter each crossing
			// On a co-incidence, we consume two values and set the 'one' flag.
			var xs = r1._xs;
			var ys = r2._xs;
			var xsLen = xs.Length;
			var ysLen = ys.Length;
			var maxLen = xsLen + ysLen;
			var res = new T[maxLen]; // Work with the worse case result (total overlap but no coinciding ends)
			// Establish the membership states
			int xm = r1._startInside ? 1 : 0;
			int ym = r2._startInside ? 1 : 0;
			// The table is indexed by operation, then r1's membership, then r2's, and the value
			// before any boundary sets the result's flag.
			var oldCv = _truthTable[op][xm][ym];
			// Prepare the 'starting state at -inf' value.
			var startInside = (oldCv == 1);
			var rm = 0;
			var ix = 0;
			var jy = 0;
			var ir = 0;
			// Consumes the smaller value, or both when they are equal, flipping the matching
			// membership, and writes a boundary only when the result's membership changes. For the
			// Union of {1, 4} and {3, 6}, 1 takes the result from 0 to 1 and is written, while 3
			// and 4 leave it at 1 and are dropped.
			while (ix < xsLen && jy < ysLen) {
				var xv = xs[ix];
				var yv = ys[jy];
				var ov = xv;
				var rc = xv.CompareTo(yv);
				if (rc <= 0) {
					xm = 1 - xm; // Consume an 'X' value
					ix++;
				}
				if (rc >= 0) {
					ov = yv;
					ym = 1 - ym; // Consume a 'Y' value
					jy++;
				}
				var newCv = _truthTable[op][xm][ym];
				if (newCv != oldCv) {
					res[ir] = ov;
					oldCv = newCv;
					ir++;
				}
			}
			// Work through the left-over data and append if needed.
			if (ix < xsLen) {
				// Copy X values
				var bottomCv = _truthTable[op][1 - xm][ym];
				// Once one array is used up, its membership is fixed and the result follows the
				// other array alone. If one more flip changes the result, every remaining boundary
				// is copied, otherwise none is. In the Union example, 6 takes the result from 1 to
				// 0 and is copied, giving {1, 6}.
				if (bottomCv != oldCv) {
					while (ix < xsLen) {
						res[ir++] = xs[ix++];
					}
				}
			}
			else if (jy < ysLen) {
				// Copy Y values
				var bottomCv = _truthTable[op][xm][1 - ym];
				if (bottomCv != oldCv) {
					while (jy < ysLen) {
						res[ir++] = ys[jy++];
					}
				}
			}
			return MakeNew(startInside, _trim(res, ir));
		}

		/// <summary>
		/// Returns the shared EmptyArray for zero and the same array when it is already full, and
		/// copies only in between.
		/// </summary>
		static T[] _trim(T[] xs, int len) {
			if (len == 0)
				return EmptyArray;
			if (len == xs.Length)
				return xs;
			var ws = new T[len];
			Array.Copy(xs, ws, len);
			return ws;
		}

		static internal VallaraLineRegion<T> MakeNew(Boolean startInside, T[] xs) {
			return (xs.Length == 0) ? (startInside ? Full : Empty) : new VallaraLineRegion<T>(xs, startInside);
		}

		#region Mutating operations

		/// <summary>
		/// Flipping the flag alone complements the region, and the new region shares this one's
		/// boundary array.
		/// </summary>
		public VallaraLineRegion<T> Complement() {
			// No need to assert!
			return MakeNew(!_startInside, _xs);
		}

		public VallaraLineRegion<T> Inter(VallaraLineRegion<T> r) {
			// A side with no boundaries is Full or Empty, so the answer is picked directly.
			// Likewise, Full minus r is r's complement and Full xor r is r's complement.
			if (_xs.Length == 0)
				return _startInside ? r : Empty;
			if (r._xs.Length == 0)
				return r._startInside ? this : Empty;
			return _combine(Op.Inter, this, r);
		}

		public VallaraLineRegion<T> Union(VallaraLineRegion<T> r) {
			if (_xs.Length == 0)
				return _startInside ? Full : r;
			if (r._xs.Length == 0)
				return r._startInside ? Full : this;
			return _combine(Op.Union, this, r);
		}

		public VallaraLineRegion<T> Minus(VallaraLineRegion<T> r) {
			if (_xs.Length == 0)
				return _startInside ? r.Complement() : Empty;
			if (r._xs.Length == 0)
				return r._startInside ? Empty : this;
			return _combine(Op.Minus, this, r);
		}

		public VallaraLineRegion<T> Xor(VallaraLineRegion<T> r) {
			if (_xs.Length == 0)
				return _startInside ? r.Complement() : r;
			if (r._xs.Length == 0)
				return r._startInside ? Complement() : this;
			return _combine(Op.Xor, this, r);
		}

		#endregion -- Mutating operations ---------------------------------------------
		#endregion Combine related methods

		#region Regions operations

		#region Region filters

		/// <summary>
		/// Keeps each interval whose end minus beg is at least minLen. With {0, 2, 5, 10} and
		/// minLen 3, the interval of length 2 is dropped, leaving {5, 10}. If nothing is dropped,
		/// this same region is returned.
		/// </summary>
		public VallaraLineRegion<T> SelectLargeIntervals(T minLen) {
			VallaraCore.Assert(_isSetOfIntervals());

			// Relies on VallaraGenericHelper supplying a Calculator that can subtract values of type
			// T.
			var calc = VallaraGenericHelper<T>.Calculator;

			if (_xs.Length == 0)
				return this;

			var xs = new T[_xs.Length];
			var jx = 0; // output index
			for (var ix = 0; ix < _xs.Length;) {
				// We walk an array of alternatively in/out flags.
				var beg = _xs[ix];
				var end = _xs[ix + 1];

				if (calc.Subtract(end, beg).CompareTo(minLen) >= 0) {
					xs[jx++] = beg;
					xs[jx++] = end;
				}
				ix += 2;
			}
			if (jx == _xs.Length)
				return this;
			xs = _trim(xs, jx);
			return MakeNew(_startInside, xs);
		}

		#region -- Find first/last extremal intervals -----------------------------------

		public VallaraLineInterval<T> FindFirstInterval(T minLen) {
			VallaraCore.Assert(_isSetOfIntervals());

			var calc = VallaraGenericHelper<T>.Calculator;

			for (var ix = 0; ix < _xs.Length; ix += 2) {
				var beg = _xs[ix];
				var end = _xs[ix + 1];

				if (calc.Subtract(end, beg).CompareTo(minLen) >= 0)
					return new VallaraLineInterval<T>(beg, end);
			}
			return null;
		}

		public VallaraLineInterval<T> FindLastInterval(T minLen) {
			VallaraCore.Assert(_isSetOfIntervals());

			var calc = VallaraGenericHelper<T>.Calculator;

			// Starts at the last index, which is the end of the last pair, and steps back two at a
			// time. An empty region skips the loop and returns null.
			for (var ix = _xs.Length - 1; ix > 0; ix -= 2) {
				var beg = _xs[ix - 1];
				var end = _xs[ix];

				if (calc.Subtract(end, beg).CompareTo(minLen) >= 0) {
					return new VallaraLineInterval<T>(beg, end);
				}
			}
			return null;
		}

		#endregion Find first/last extremal intervals
		#endregion Region filters
		#endregion Regions operations
	}
}
