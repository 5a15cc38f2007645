/*
 * Holds a begin and end date, set directly or parsed from two strings; nothing checks that begin
 * precedes end.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Eai.Services.Declarations.Protocol
{
	[ Serializable, Guid( "AE18B981-2DB2-442d-9D26-91DC82B13D20" ), ClassInterface( ClassInterfaceType.AutoDual ) ]
	public class Period
	{
		private	DateTime	_begin;

		private	DateTime	_end;

		public	Period()
		{
		}

		public	Period(string beginStr, string endStr)
		{
			_begin = _parse( beginStr );
			_end = _parse( endStr );
		}

		/// <summary>
		/// Reads fixed positions of text shaped yyyy?mm?dd: year from characters 0–3, month from
		/// 5–6, day from 8–9. Separators are never checked. Text shorter than ten characters, a
		/// non-numeric part or an impossible date throws. The result is midnight.
		/// </summary>
		private static DateTime _parse(string dateStr)
		{
			int y = int.Parse( dateStr.Substring(0, 4), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.CurrentInfo );
			int m = int.Parse( dateStr.Substring(5, 2), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.CurrentInfo );
			int d = int.Parse( dateStr.Substring(8, 2), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.CurrentInfo );

			return new DateTime( y, m, d );
		}

		public	DateTime	Begin
		{
			get
			{
				return _begin;
			}
			set
			{
				_begin = value;
			}

		}

		public	DateTime	End
		{
			get
			{
				return _end;
			}
			set
			{
				_end = value;
			}

		}

	}
}
