using System;

/// <summary>
/// The server sends times as milliseconds since 1970-01-01 UTC; they are shown in local time.
/// </summary>
public class DateUtils
{
	private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static long CurrentTimeMillis()
	{
		return (long)(DateTime.UtcNow - EPOCH).TotalMilliseconds;
	}

	public static DateTime FromUnixTime(long unixTimeMillis)
	{
		return EPOCH.AddMilliseconds(unixTimeMillis).ToLocalTime();
	}

	public static TimeSpan diff(DateTime time, DateTime otherTime)
	{
		return time - otherTime;
	}

	/// <summary>
	/// Whole days from one time in milliseconds to a later one.
	/// </summary>
	public static int diffInDay(long fromMillis, long toMillis)
	{
		return (int)((toMillis - fromMillis) / (24 * 3600 * 1000L));
	}

	public static int diffInHour(long fromMillis, long toMillis)
	{
		return (int)((toMillis - fromMillis) / (3600 * 1000L));
	}

	/// <summary>
	/// A countdown: 3725 gives "01:02:05".
	/// </summary>
	public static string formatRemainTime(int seconds)
	{
		return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
	}

	public static string formatTime(DateTime time)
	{
		return time.ToString("yyyy-MM-dd HH:mm");
	}

	/// <summary>
	/// The time of day of a time in milliseconds.
	/// </summary>
	public static string getTime(long timeMillis)
	{
		return FromUnixTime(timeMillis).ToString("HH:mm:ss");
	}
}
