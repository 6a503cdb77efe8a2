/*
 * Converts a Java timestamp, in milliseconds since the Unix epoch, to a UTC DateTime; 1500 gives
 * the epoch plus 1.5 seconds, and negative values fall before the epoch.
 */
using System;

namespace Quaravel
{
    public static class DateTimeExtensions
    {
        public static DateTime JavaTimeStampToDateTime( this long pJavaTimeStamp )
        {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dateTime = dateTime.AddMilliseconds(pJavaTimeStamp);
            return dateTime;
        }
    }
}
