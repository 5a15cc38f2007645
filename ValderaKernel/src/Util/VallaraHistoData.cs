/*
 * Keeps a rolling histogram of values by hour of week across periodCount weeks, in a ring of 168 ×
 * periodCount cells. Each cell counts hits per range index and tracks min, max and sum. A subclass
 * maps a value to a range through GetRange; AddValue clamps that range and adds the value to the
 * cell of the current hour, resetting the cells it moves past. The copy constructor makes a
 * snapshot that shares cell references, except for the current slice, which it copies. It also
 * records the snapshot time that GetCell uses to bound the times it answers for.
 */
using System;

namespace Valdera.Kernel.Util
{
	public abstract class VallaraHistoData : Kernel.Core.VallaraObject
	{
		[Serializable]
		public enum TypeEnum
		{
			HoursInWeek = 1
		}
		readonly TypeEnum _type;
		/// <summary>
		/// _millis0 is the start of slice 0. _millis1 is set only by the copy constructor, to the
		/// snapshot time.
		/// </summary>
		long _millis0;
		long _millis1;
		readonly int _rangeCount;
		readonly int _periodCount, _slicesPerPeriod;
		readonly int _millisPerSlice;
		Cell[] _cells;
		/// <summary>
		/// -1 means no value has been added yet, so the first AddValue always counts as a new
		/// slice.
		/// </summary>
		int _lastSlice;
		long _lastAbsSlice;
		Cell _emptyCell;
		protected internal abstract int GetRange(double val);
		public VallaraHistoData(TypeEnum type,
			int periodCount, int rangeCount)
		{
			_type = type;
			_periodCount = periodCount;
			_rangeCount = rangeCount;
			Core.VallaraCore.Assert(_type == TypeEnum.HoursInWeek);
			_millis0 = new Kernel.DateTime.VallaraDate().Millis;
			_slicesPerPeriod = 24*7;
			_millisPerSlice = (int) Kernel.DateTime.VallaraDuration.MillisPerHour;
			// One cell per hour of each period; for example, periodCount 2 gives 336 cells.
			_cells = new Cell[_slicesPerPeriod*_periodCount];
			for (int i=0; i<_cells.Length; i++) 
				_cells[i] = new Cell(_rangeCount);
			_lastSlice = -1;
			_lastAbsSlice = -1;
			_emptyCell = new Cell(_rangeCount);
		}
		protected internal VallaraHistoData(VallaraHistoData data)
		{
			_type = data._type;
			_periodCount = data._periodCount;
			_rangeCount = data._rangeCount;
			_millis0 = data._millis0;
			_slicesPerPeriod = data._slicesPerPeriod;
			_millisPerSlice = data._millisPerSlice;
			_lastSlice = data._lastSlice;
			_lastAbsSlice = data._lastAbsSlice;
			_cells = new Cell[_slicesPerPeriod*_periodCount];
			for (int i=0; i<_cells.Length; i++)
			{
				_cells[i] = data._cells[i];
				// The current slice's cell is still changed by AddValue, so the snapshot takes a
				// copy. Other cells are only ever replaced, never changed in place, so sharing
				// them is enough.
				if (i == _lastSlice)
					_cells[i] = _cells[i].Snapshot;
			}
			_emptyCell = data._emptyCell;
			// Converts DateTime ticks to milliseconds since 1970-01-01 on the local clock
			// (621355968000000000 is the tick count of that date).
			_millis1 = (System.DateTime.Now.Ticks - 621355968000000000)/10000;
		}
		public void AddValue(double val)
		{
			long now = (System.DateTime.Now.Ticks - 621355968000000000)/10000;
			// Example: 90 minutes after _millis0 gives absSlice 1. With a 336-slot ring, slice is
			// 1, and again 1 at 337 hours.
			long absSlice = (now-_millis0)/_millisPerSlice;
			int slice = ((int)((now-_millis0)/_millisPerSlice)) % (_periodCount*_slicesPerPeriod);
			if (absSlice != _lastAbsSlice)
			{
				// Entering a new slice discards the cells left there and in any skipped slices from earlier rings.
				int ring = _periodCount*_slicesPerPeriod;
				// Starting at max(last+1, abs-ring+1) resets every slot passed since the last
				// write, but never more than one full ring. For example, from last 5 to abs 8 it
				// resets slots 6, 7 and 8.
				for (long s = Math.Max(_lastAbsSlice + 1, absSlice - ring + 1); s <= absSlice; s++)
					_cells[(int)(s % ring)] = new Cell(_rangeCount);
				_lastSlice = slice;
				_lastAbsSlice = absSlice;
			}
			int range = GetRange(val);
			// Ranges outside 0..rangeCount-1 are clamped to the first or last bucket, so every
			// value is counted.
			if (range < 0)
				range = 0;
			else if (range >= _rangeCount)
				range = _rangeCount - 1;
			_cells[slice].AddValue(range, val);
		}
		public Cell GetCell(long millis)
		{
			if (millis < _millis0 || millis >= _millis1)
				return _emptyCell;
			// Times more than one full ring before the snapshot time have been overwritten, so
			// they return the shared empty cell.
			if (millis < _millis1 - ((long)_periodCount*_slicesPerPeriod*_millisPerSlice))
				return _emptyCell;
			long absSlice = (millis-_millis0)/_millisPerSlice;
			// Slices after the last written one, or a full ring or more behind it, hold no data
			// for that time.
			if (absSlice > _lastAbsSlice || absSlice <= _lastAbsSlice - (long)_periodCount*_slicesPerPeriod)
				return _emptyCell;
			int slice = ((int)((millis-_millis0)/_millisPerSlice)) % (_periodCount*_slicesPerPeriod);
			return _cells[slice];
		}
		public class Cell
		{
			internal int[] _hits;
			internal int _hitCount;
			internal double _min, _max, _sum;
			internal Cell(int rangeCount)
			{
				_hits = new int[rangeCount];
			}
			internal Cell(Cell cell)
			{
				_hits = new int[cell._hits.Length];
				_hitCount = cell._hitCount;
				Array.Copy(cell._hits, 0, _hits, 0, _hits.Length);
				_min = cell._min;
				_max = cell._max;
				_sum = cell._sum;
			}
			internal Cell Snapshot
			{
				get { return new Cell(this); }
			}
			public void AddValue(int range, double val)
			{
				_hits[range]++;
				_hitCount++;
				_sum += val;
				// The first hit seeds min and max; after that they only widen.
				if (_hitCount == 1 || _min > val) _min = val;
				if (_hitCount == 1 || _max < val) _max = val;
			}
			public int HitCount
			{
				get { return _hitCount; }
			}
			public int GetRangeHits(int range)
			{
				if (range < 0 || range >= _hits.Length)
					return 0;
				return _hits[range];
			}
			public double MinValue
			{
				get { return _min; }
			}
			public double MaxValue
			{
				get { return _max; }
			}
			public double AverageValue
			{
				// An empty cell reports an average of 0 instead of dividing by zero.
				get { return _hitCount == 0 ? 0.0 : _sum/_hitCount; }
			}
		}
	}
}
