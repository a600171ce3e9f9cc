/*
 * Converts a DateTime to whole milliseconds since DateTime.MinValue; ticks are 100 ns, so 10,000
 * per millisecond, truncated.
 */
using System;

namespace Trinity.Extensions
{
	public static class DateTimeExtensions
	{
		public static long Milliseconds(this DateTime val)
		{
			long ticksInMillisecond = 10000;
			long milSecs = val.Ticks / ticksInMillisecond;

			return milSecs;
		}
	}
}
