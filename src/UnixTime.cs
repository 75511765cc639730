/*
 * Converts between DateTime and whole seconds since the Unix epoch in UTC, truncating fractions.
 * Now converts the local current time to UTC first, and ToDateTime returns local time.
 */
using System;
using UnityEngine;

public class UnixTime {

	public static readonly DateTime UnixEpoch =
		new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);

	public static long Now
	{
		get { return ToUnixTime(DateTime.Now);}
	}

	public static long ToUnixTime(DateTime dateTime)
	{
		dateTime = dateTime.ToUniversalTime();
		return (long)dateTime.Subtract(UnixEpoch).TotalSeconds;
	}

	public static DateTime ToDateTime(long unixTime)
	{
		DateTime utc = UnixEpoch.AddSeconds(unixTime);
		return utc.ToLocalTime();
	}
}
