/*
 * Forwards review prompts to the Etcetera Android plugin with the second argument fixed at zero
 * and the last flag set to false; only that flag differs from the Amazon manager.
 */
namespace EVDAFEN
{
	public class AndroidReviewManager : ReviewManager
	{
		public AndroidReviewManager()
		{
		}

		public override void AskForReview(int pLaunchCount, int pHoursBetweenPrompts, string pTitle, string pMessage)
		{
			EtceteraAndroid.askForReview(pLaunchCount, 0, pHoursBetweenPrompts, pTitle, pMessage, false);
		}

		public override void AskForReviewNow(string pTitle, string pMessage)
		{
			EtceteraAndroid.askForReviewNow(pTitle, pMessage, false);
		}

		public override void Reset()
		{
			EtceteraAndroid.resetAskForReview();
		}
	}
}
