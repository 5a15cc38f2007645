using System;
using Valdera.Kernel.Collections;

namespace Valdera.Kernel.DateTime
{
	using DateTime = System.DateTime;

	/// <summary>
	/// VallaraCalendar is a tool for storing a list of days between two
	/// endpoints and doing quick queries of the days.
	/// 
	/// Hopefully this will be useful server-side when counting business days
	/// between two dates.  For example, if the user has a work schedule of
	/// 8-5 Mon-Fri, then the VallaraDateTime.GetMinutesBetween() function will
	/// return a 9 hour delta between 5pm Friday and 8am Monday.  This will
	/// not be correct for conjigring over PTO, for which we'd like to return
	/// a delta of zero.  This class will be used to create a calendar object
	/// between those two dates which doesn't include Friday or the weekend
	/// days.  The function will return the number of days between the days
	/// on the given calendar.
	/// </summary>
	public class VallaraCalendar : ICloneable
	{
		private DateTime _firstDay;
		private DateTime _lastDay;
		private VallaraBitSet _map;

		private VallaraCalendar(DateTime firstDay, DateTime lastDay, int delta)
		{
			_firstDay = firstDay;
			_lastDay = lastDay;
			// The map holds one bit per day, indexed from _firstDay. With delta 1 the last day is
			// included: Jan 1 to Jan 10 gives 9 + 1 = 10 bits. With delta 0 the end day itself is
			// left out.
			_map = new VallaraBitSet(0, _index(_lastDay) + delta);
		}

		/// <summary>
		/// Returns a new VallaraCalendar which starts on firstDay and ends on
		/// lastDay, inclusive.  Initially includes all days between.
		/// </summary>
		public static VallaraCalendar NewForRange(DateTime firstDay, DateTime lastDay)
		{ return new VallaraCalendar(firstDay, lastDay, 1); }

		/// <summary>
		/// Returns a new VallaraCalendar which starts on startDay and ends on
		/// endDay.  That is, NewBetween(d, d + 1 Day).MinutesInRange(d, d + 1)
		/// == 1 Day.  Initially includes all days between.
		/// </summary>
		public static VallaraCalendar NewBetween(DateTime startDay, DateTime endDay)
		{ return new VallaraCalendar(startDay, endDay, 0); }

		/// <summary>
		/// Returns a new VallaraCalendar for the given year.  Calendar will include
		/// January 1 {year} through January 1 {year + 1}... Initially includes all
		/// days between.
		/// </summary>
		public static VallaraCalendar NewForYear(int year)
		{ return new VallaraCalendar(new DateTime(year, 1, 1), new DateTime(year + 1, 1, 1), 0); }

		/// <summary>
		/// Remove all days in the range firstDay - lastDay.  firstDay and
		/// lastDay are inclusive
		/// </summary>
		public void RemoveRange(DateTime firstDay, DateTime lastDay)
		{
			VallaraBitSet etchASketch = new VallaraBitSet(_index(firstDay), _index(lastDay) - _index(firstDay) + 1);
			_map = _map.Minus(etchASketch);
		}

		/// <summary>
		/// Remove all days in the range startDay - endDay.  That is,
		/// calendar.RemoveBetween(d, d + 1 Day) removes the single day d.
		/// </summary>
		public void RemoveBetween(DateTime startDay, DateTime endDay)
		{
			VallaraBitSet etchASketch = new VallaraBitSet(_index(startDay), _index(endDay) - _index(startDay));
			_map = _map.Minus(etchASketch);
		}

		/// <summary>
		/// Removes a single day from the calendar
		/// </summary>
		public void RemoveDay(DateTime day)
		{
			VallaraBitSet etchASketch = new VallaraBitSet(_index(day));
			_map = _map.Minus(etchASketch);
		}

		/// <summary>
		/// Remove all days that have that weekday.  dayOfWeek = DayOfWeek.Friday
		/// turns a Monday-Friday week into a Monday-Thursday week, for example.
		/// </summary>
		public void RemoveDayOfWeek(DayOfWeek dayOfWeek)
		{
			// This is the offset from _firstDay to the first day with the wanted weekday. If
			// _firstDay is a Wednesday (3) and dayOfWeek is Friday (5), then (7 + 5 - 3) % 7 = 2.
			// Adding 7 keeps the value non-negative before the modulo.
			int startIndex = ((7 + (int)dayOfWeek - (int)_firstDay.DayOfWeek) % 7);

			// Each pass removes one day, stepping forward a week at a time from startIndex.
			for (int times = 1 + (_index(_lastDay) + 1 - startIndex) / 7, i = 0; i < times; i++)
				_map = _map.Minus(new VallaraBitSet(startIndex + 7 * i));
		}

		/// <summary>
		/// Does the calendar contain the given date?
		/// </summary>
		public bool Contains(DateTime day)
		{ return _map[_index(day)]; }

		/// <summary>
		/// Days in range returns the number of days in the calendar between
		/// firstDay and lastDay.  Note that this disregards the time component
		/// of the DateTimeObjects.  If booth firstDay and lastDay are inclusive.
		/// </summary>
		public int DaysInRange(DateTime firstDay, DateTime lastDay)
		{
			// The requested range is clipped to the calendar's span before any bits are read.
			firstDay = (firstDay < _firstDay) ? _firstDay : firstDay;
			lastDay = (lastDay > _lastDay) ? _lastDay : lastDay;

			if (lastDay < firstDay)
				return 0;

			VallaraBitSet etchASketch = new VallaraBitSet(_index(firstDay), _index(lastDay) - _index(firstDay) + 1);
			return _map.Inter(etchASketch).GetBitCount(true);
		}

		/// <summary>
		/// Days between returns the number of days on the calendar in the range
		/// startDay - endDay.  DaysBetween(d, d + 1 Day) = 1 if d is in the
		/// calendar.  Time component of DateTime objects is ignored.
		/// </summary>
		public int DaysBetween(DateTime startDay, DateTime endDay)
		{
			startDay = (startDay < _firstDay) ? _firstDay : startDay;
			// The clamp uses _lastDay + 1 because endDay is exclusive here, so the calendar's last
			// day can still be counted.
			endDay = (endDay > _lastDay) ? _lastDay.AddDays(1) : endDay;

			// The range is empty or falls entirely outside the calendar.
			if (endDay <= startDay)
				return 0;

			VallaraBitSet etchASketch = new VallaraBitSet(_index(startDay), _index(endDay) - _index(startDay));
			return _map.Inter(etchASketch).GetBitCount(true);
		}

		private int _daysOfWeekInRange(DayOfWeek dayOfWeek, DateTime startDay, int endIndex)
		{
			// startIndex is the first day on or after startDay that has the wanted weekday. The
			// loop then checks every seventh bit below endIndex, which is exclusive.
			int startIndex = _index(startDay) + ((7 + (int)dayOfWeek - (int)startDay.DayOfWeek) % 7);
			int count = 0;

			for (int i = startIndex; i < endIndex; i += 7)
				if (_map[i])
					count++;

			return count;
		}

		/// <summary>
		/// Returns the number of times dayOfWeek appears in the range firstDay to lastDay.
		/// </summary>
		public int DaysOfWeekInRange(DayOfWeek dayOfWeek, DateTime firstDay, DateTime lastDay)
		{ return _daysOfWeekInRange(dayOfWeek, firstDay, _index(lastDay) + 1); }

		/// <summary>
		/// Returns the number of times dayOfWeek appears in the range startDay - endDay.
		/// </summary>
		public int DaysOfWeekBetween(DayOfWeek dayOfWeek, DateTime startDay, DateTime endDay)
		{ return _daysOfWeekInRange(dayOfWeek, startDay, _index(endDay)); }

		/// <summary>
		/// Returns the date that is 'days' days after firstDay.  firstDay need not,
		/// itself, be on the calendar.  For example an AddDays for firstDay thru
		/// firstDay + 1 with days = 1 on a Monday-Friday calendar would return
		/// the next Tuesday.
		/// 
		/// This could be useful in conjunction with VallaraDateTime.ParseTimeSpan(), with
		/// which, for example, one could determine if a certain date (today) falls
		/// a certain number of work days (grace) after another (deactiviated).
		/// </summary>
		public DateTime AddDays(DateTime firstDay, int days)
		{
			int index = _index(firstDay);
			int endIndex = _index(_lastDay);

			// The index is advanced before it is tested, so firstDay itself is never counted. On a
			// Monday-Friday calendar, a Friday with days = 1 yields the following Monday.
			while (days > 0 && index <= endIndex)
			{
				index++;
				if (_map[index])
					days--;
			}

			// Going backward works the same way: firstDay is skipped, and each earlier day on the
			// calendar counts toward days.
			while (days < 0 && index >= 0)
			{
				index--;
				if (_map[index])
					days++;
			}

			// A walk that runs past either end of the calendar is reported as an error instead of
			// returning a date.
			if (index < 0 || index > endIndex)
				throw new ApplicationException("AddDays moved beyond calendar limits");

			// The result is _firstDay plus whole days, so it carries _firstDay's time of day.
			return _firstDay.AddDays(index);
		}

		/// <summary>
		/// Whole days from _firstDay, using TimeSpan.Days, which truncates. With _firstDay at
		/// midnight, a day two days later at 18:00 gives index 2. An earlier date gives a negative
		/// index.
		/// </summary>
		private int _index(DateTime day)
		{ return (day - _firstDay).Days; }

		#region IVallaraCloneable Members

		object ICloneable.Clone()
		{ return MemberwiseClone(); }
		/// <summary>
		/// MemberwiseClone copies the field references, so the copy starts out sharing the same
		/// _map object.
		/// </summary>
		public VallaraCalendar Copy()
		{ return (VallaraCalendar)MemberwiseClone(); }

		#endregion
	}
}
