namespace NSJ_UTIL
{
	/// <summary>
	/// A point in time read as fields in the default time zone, as java.util.Calendar does. The
	/// field numbers are this library's own: 1 year, 2 month (0 = January), 3 day of the month,
	/// 4 hour (0..23), 5 minute, 6 second, 7 millisecond.
	/// </summary>
	public class Calendar : nsj.Object
	{
		public global::System.DateTime m_dt;

		public static Calendar getInstance()
		{
			Calendar c = new Calendar();
			c.m_dt = global::System.DateTime.Now;
			return c;
		}

		public void setTimeInMillis(long millis)
		{
			m_dt = new global::System.DateTime(1970, 1, 1, 0, 0, 0, global::System.DateTimeKind.Utc).AddMilliseconds(millis).ToLocalTime();
		}

		public int get(int field)
		{
			switch (field)
			{
				case 1:
					return m_dt.Year;
				case 2:
					return m_dt.Month - 1;
				case 3:
					return m_dt.Day;
				case 4:
					return m_dt.Hour;
				case 5:
					return m_dt.Minute;
				case 6:
					return m_dt.Second;
				case 7:
					return m_dt.Millisecond;
			}
			return 0;
		}
	}

	public class TimeZone : nsj.Object
	{
		public static TimeZone getDefault()
		{
			TimeZone tz = new TimeZone();
			return tz;
		}

		/// <summary>
		/// The offset from UTC in milliseconds, without daylight saving.
		/// </summary>
		public int getRawOffset()
		{
			int ms = (int)global::System.TimeZoneInfo.Local.BaseUtcOffset.TotalMilliseconds;
			return ms;
		}
	}
}
