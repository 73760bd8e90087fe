/*
 * Converts DateTime values to and from numbers counted from midnight on 1 January of a base year,
 * 1970 unless given. The TimestampPrecision flags choose the unit (seconds, milliseconds or ticks)
 * and whether the fraction is dropped. The overloads without a base year or precision pass through
 * to the full forms.
 */
using System;

namespace SeldaZa
{
	public static class TimestampUtility
	{
		/// <summary>
		/// Milliseconds wins if both it and HighPrecision are set. Default, or any value with
		/// Truncate, drops the fraction.
		/// </summary>
		[Flags]
		public enum TimestampPrecision : int
		{
			Default = 0,
			Seconds = 0x1,
			Milliseconds = 0x2,
			HighPrecision = 0x4,
			Truncate = 0x8
		}

		public static double DateTimeToTimestamp(DateTime dateTime)
		{
			return DateTimeToTimestamp(dateTime, 1970, TimestampPrecision.Default);
		}
		public static double DateTimeToTimestamp(DateTime dateTime, TimestampPrecision precision)
		{
			return DateTimeToTimestamp(dateTime, 1970, precision);
		}
		public static double DateTimeToTimestamp(DateTime dateTime, int baseYear, TimestampPrecision precision)
		{
			// refDate is at midnight, so its TimeOfDay is zero, and any date before the base year
			// yields 0. The subtraction ignores DateTime.Kind.
			var refDate = new DateTime(baseYear, 1, 1);
			double timestamp;
			if ((precision & TimestampPrecision.Milliseconds) == TimestampPrecision.Milliseconds)
			{
				timestamp = (dateTime.Year < refDate.Year) ? refDate.TimeOfDay.TotalMilliseconds : (dateTime - refDate).TotalMilliseconds;
			}
			else if ((precision & TimestampPrecision.HighPrecision) == TimestampPrecision.HighPrecision)
			{
				timestamp = (dateTime.Year < refDate.Year) ? refDate.TimeOfDay.Ticks : (dateTime - refDate).Ticks;
			}
			else
			{
				timestamp = (dateTime.Year < refDate.Year) ? refDate.TimeOfDay.TotalSeconds : (dateTime - refDate).TotalSeconds;
			}
			// For 1970-01-01 00:00:01.5, Default gives 1, while Milliseconds alone gives 1500 with
			// no truncation.
			if (precision == TimestampPrecision.Default || (precision & TimestampPrecision.Truncate) == TimestampPrecision.Truncate)
			{
				return Math.Truncate(timestamp);
			}
			return timestamp;
		}

		public static DateTime TimestampToDateTime(double timestamp)
		{
			return TimestampToDateTime(timestamp, 1970, TimestampPrecision.Default);
		}
		public static DateTime TimestampToDateTime(double timestamp, TimestampPrecision precision)
		{
			return TimestampToDateTime(timestamp, 1970, precision);
		}
		public static DateTime TimestampToDateTime(double timestamp, int baseYear, TimestampPrecision precision)
		{
			var refDate = new DateTime(baseYear, 1, 1);
			// A zero timestamp returns the reference date directly.
			if (timestamp != 0)
			{
				// The truncation happens before scaling, so Milliseconds|Truncate turns 1500.7
				// into 1500 ms, and Default turns 1.9 into 1 second.
				if (precision == TimestampPrecision.Default || (precision & TimestampPrecision.Truncate) == TimestampPrecision.Truncate)
					timestamp = Math.Truncate(timestamp);
				if ((precision & TimestampPrecision.Milliseconds) == TimestampPrecision.Milliseconds)
				{
					long ticks = (long)(timestamp * TimeSpan.TicksPerMillisecond);
					return refDate.AddTicks(ticks);
				}
				else if ((precision & TimestampPrecision.HighPrecision) == TimestampPrecision.HighPrecision)
				{
					long ticks = (long)timestamp;
					return refDate.AddTicks(ticks);
				}
				else
				{
					return refDate.AddSeconds(timestamp);
				}
			}
			return refDate;
		}

		public static DateTime TimestampToDateTime(long timestamp)
		{
			return TimestampToDateTime(timestamp, 1970, TimestampPrecision.Default);
		}
		public static DateTime TimestampToDateTime(long timestamp, TimestampPrecision precision)
		{
			return TimestampToDateTime(timestamp, 1970, precision);
		}
		/// <summary>
		/// A whole number needs no truncation. Milliseconds are scaled by TicksPerMillisecond, e.g.
		/// 1500 becomes 15,000,000 ticks.
		/// </summary>
		public static DateTime TimestampToDateTime(long timestamp, int baseYear, TimestampPrecision precision)
		{
			var refDate = new DateTime(baseYear, 1, 1);
			if (timestamp != 0)
			{
				if ((precision & TimestampPrecision.Milliseconds) == TimestampPrecision.Milliseconds)
				{
					long ticks = timestamp * TimeSpan.TicksPerMillisecond;
					return refDate.AddTicks(ticks);
				}
				else if ((precision & TimestampPrecision.HighPrecision) == TimestampPrecision.HighPrecision)
				{
					long ticks = timestamp;
					return refDate.AddTicks(ticks);
				}
				else
				{
					return refDate.AddSeconds(timestamp);
				}
			}
			return refDate;
		}
	}
}
