/*
 * Converts DateTime values to and from whole seconds since the Unix epoch. Values go in as UTC and
 * come out as local time.
 */
using System;
using UnityEngine;

namespace uxLib
{
    public static class DateTimeExtension
    {
        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static UInt64 ToUnixTimestamp(this DateTime date)
        {
            TimeSpan span = (date.ToUniversalTime() - UnixEpoch);
            // The cast drops fractions, so 90.7 seconds past the epoch gives 90.
            return (UInt64)span.TotalSeconds;
        }

        public static DateTime FromUnixTimestamp(UInt64 unixTimestamp)
        {
            return UnixEpoch.AddSeconds(unixTimestamp).ToLocalTime();
        }
    }
}
