/*
 * Review manager that shows no prompt and only logs each call; for example, AskForReview with
 * launch count 5 and 24 hours ends its log line with "(5/24)".
 */
using UnityEngine;

namespace EVDAFEN
{
	public class DummyReviewManager : ReviewManager
	{
		public DummyReviewManager()
		{
		}

		public override void AskForReview(int pLaunchCount, int pHoursBetweenPrompts, string pTitle, string pMessage)
		{
			Debug.Log("ReviewManager: AskForReview: " + pTitle + " - " + pMessage + " (" + pLaunchCount + "/" + pHoursBetweenPrompts + ")");
		}

		public override void AskForReviewNow(string pTitle, string pMessage)
		{
			Debug.Log("ReviewManager: AskForReviewNow: " + pTitle + " - " + pMessage);
		}

		public override void Reset()
		{
			Debug.Log("ReviewManager: Reset");
		}
	}
}
