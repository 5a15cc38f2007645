/*
 * Holds the begin and end dates of an archive period as a serializable, COM-visible object. The
 * dates come either from the setters or from two strings parsed by the two-argument constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Eai.Services.Archives.Protocol
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("AE18B981-9D26-2DB2-442d-91DC82B13D20")]
	[Serializable]
	public class PeriodArchive
	{
		private DateTime _begin;
		private DateTime _end;

		/// <summary>
		/// Leaves both dates at DateTime.MinValue.
		/// </summary>
		public PeriodArchive()
		{
		}

		public PeriodArchive(String beginStr, String endStr)
		{
			_begin = _parse(beginStr);
			_end = _parse(endStr);
		}

		/// <summary>
		/// Reads fixed positions of a yyyy-MM-dd shaped string: year from characters 0–3, month
		/// from 5–6 and day from 8–9. The separators are never checked. Short strings, non-digits
		/// or an impossible date throw. The result is at midnight.
		/// </summary>
		private static DateTime _parse(String dateStr)
		{
			int year = int.Parse(dateStr.Substring(0, 4), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.CurrentInfo);
			int month = int.Parse(dateStr.Substring(5, 2), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.CurrentInfo);
			int day = int.Parse(dateStr.Substring(8, 2), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.CurrentInfo);
			return new DateTime(year, month, day);
		}

		public DateTime Begin
		{
			get { return _begin; }
			set { _begin = value; }
		}

		public DateTime End
		{
			get { return _end; }
			set { _end = value; }
		}
	}
}
