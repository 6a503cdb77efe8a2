/*
 * Defines a notification scheduler whose shared instance is created lazily as
 * DummyLocalNotificationManager. Subclasses implement scheduling by a delay in seconds and
 * cancelling everything. A date-based overload converts the date to that delay.
 */
using System;

namespace EVDAFEN
{
    /// <summary>
    /// Adapter class for singular interface above iOS and Android notification implementations
    /// </summary>
    public abstract class LocalNotificationManager
    {
        private static LocalNotificationManager _instance = null;
        public static LocalNotificationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DummyLocalNotificationManager();
                }
                return _instance;
            }

        }

        protected LocalNotificationManager()
        {
            
        }

        public abstract void Schedule(int pSecondsFromNow, string pMessage, string pButtonText, int pBadgeCount, string pSoundFile, string pLaunchImage);

        public void Schedule(DateTime pDate, string pMessage, string pButtonText, int pBadgeCount, string pSoundFile, string pLaunchImage) {
            // pDate is compared against local time. For a date 90.7 seconds ahead, the cast
            // truncates the delay to 90. A past date gives a negative delay, which is passed on
            // unchanged.
            TimeSpan timeTillNotification = pDate - DateTime.Now;
            Schedule((int)timeTillNotification.TotalSeconds, pMessage, pButtonText, pBadgeCount, pSoundFile, pLaunchImage);
        }

        public abstract void CancelAll();
    }
}
