/*
 * Both notification methods have empty bodies, so scheduling or cancelling a local notification
 * here does nothing.
 */
namespace EVDAFEN
{
    public class DummyLocalNotificationManager : LocalNotificationManager
    {
        public override void Schedule(int pSecondsFromNow, string pMessage, string pButtonText, int pBadgeCount, string pSoundFile, string pLaunchImage)
        {

        }

        public override void CancelAll()
        {

        }
    }
}
