/*
 * Forwards review prompts to the Etcetera Android plugin with the second argument fixed at zero
 * and the last flag set to true, where the Android manager passes false.
 */
namespace EVDAFEN
{
	public class AmazonReviewManager : ReviewManager
	{
		public AmazonReviewManager()
		{
		}

		public override void AskForReview(int pLaunchCount, int pHoursBetweenPrompts, string pTitle, string pMessage)
		{
			EtceteraAndroid.askForReview(pLaunchCount, 0, pHoursBetweenPrompts, pTitle, pMessage, true);
		}

		public override void AskForReviewNow(string pTitle, string pMessage)
		{
			EtceteraAndroid.askForReviewNow(pTitle, pMessage, true);
		}

		public override void Reset()
		{
			EtceteraAndroid.resetAskForReview();
		}
	}
}
