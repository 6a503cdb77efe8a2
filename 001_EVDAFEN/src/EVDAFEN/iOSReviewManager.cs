/*
 * Review manager in which all three calls are empty, so no prompt is shown and nothing is reset.
 */
namespace EVDAFEN
{
	public class iOSReviewManager : ReviewManager
	{
		public iOSReviewManager()
		{
		}

		public override void AskForReview(int pLaunchCount, int pHoursBetweenPrompts, string pTitle, string pMessage)
		{
		}

		public override void AskForReviewNow(string pTitle, string pMessage)
		{
		}

		public override void Reset()
		{
		}
	}
}
