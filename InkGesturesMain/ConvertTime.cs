/*
 * Converts between seconds since 1970-01-01 and local DateTime values. Both directions count from
 * that origin as converted by ToLocalTime and adjust by the year's daylight-saving delta when the
 * time falls in daylight time.
 */
using System;

namespace DradaZo.InkGestures
{
	/// <summary>
	/// Summary description for ConvertTime.
	/// </summary>
	public sealed class ConvertTime
	{
		static private DateTime origin = TimeZone.CurrentTimeZone.ToLocalTime(
						     new DateTime(1970, 1, 1, 0, 0, 0));
		
		private ConvertTime(){}

		static public DateTime ToDateTime(int time_t)
		{
			DateTime ret;

			// A tick is 100 ns, so each second is 10,000,000 ticks.
			ret = origin + new TimeSpan(time_t * 10000000L);
			if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(ret))
				{
					System.Globalization.DaylightTime dst_delta = TimeZone.CurrentTimeZone.GetDaylightChanges(ret.Year);
					ret = ret + dst_delta.Delta;
				}
			return ret;
		}

		static public long To_time_t(DateTime time)
		{
			long ret;
			DateTime dtmp = time;
			if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(dtmp))
			{
				System.Globalization.DaylightTime dst_delta = TimeZone.CurrentTimeZone.GetDaylightChanges(dtmp.Year);
				dtmp = dtmp - dst_delta.Delta;
			}
			ret = dtmp.Ticks - origin.Ticks;
			return ret / 10000000L;
		}
	}
}
