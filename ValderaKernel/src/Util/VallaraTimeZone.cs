namespace Valdera.Kernel.DateTime
{
	using System;
	using Valdera.Kernel.Core;

	/// <summary>
	/// A time zone that VallaraTimestamp converts wall times with. Zones are looked up by their
	/// system id (Windows names on Windows, tz names elsewhere); "UTC" is always known.
	/// </summary>
	public sealed class VallaraTimeZone
	{
		public static readonly VallaraTimeZone UTC_TIME_ZONE = new VallaraTimeZone(TimeZoneInfo.Utc);
		private static readonly VallaraTimeZone _machineTimeZone = new VallaraTimeZone(TimeZoneInfo.Local);

		private readonly TimeZoneInfo _info;

		private VallaraTimeZone(TimeZoneInfo info)
		{
			_info = info;
		}

		/// <summary>
		/// The zone set on the current thread (VallaraCurrentThread.TimeZone), else the machine's.
		/// </summary>
		public static VallaraTimeZone CurrentTimeZone
		{
			get { return VallaraCurrentThread.TimeZone ?? _machineTimeZone; }
		}

		/// <summary>
		/// Throws VallaraException for a name the system does not know.
		/// </summary>
		public static VallaraTimeZone GetTimeZone(string name)
		{
			if (string.Equals(name, "UTC", StringComparison.OrdinalIgnoreCase))
				return UTC_TIME_ZONE;
			try
			{
				return new VallaraTimeZone(TimeZoneInfo.FindSystemTimeZoneById(name));
			}
			catch (Exception e)
			{
				throw new VallaraException(e, "unknown time zone: " + name);
			}
		}

		/// <summary>
		/// The offset from UTC at the wall time dt of this zone; the Kind of dt is not looked at.
		/// </summary>
		public TimeSpan GetUtcOffset(System.DateTime dt)
		{
			return _info.GetUtcOffset(System.DateTime.SpecifyKind(dt, DateTimeKind.Unspecified));
		}

		public override string ToString()
		{
			return _info.Id;
		}
	}
}
