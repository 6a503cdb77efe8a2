/*
 * Carries an awarded achievement's integer id, fixed at construction, to marketing event
 * callbacks.
 */
using System;

namespace Quaravel.Marketing
{
	class AchievementAwardedEventArgs : EventArgs
	{
		private int _achievementID = -1;

        public AchievementAwardedEventArgs(int pAchievementID)
		{
			_achievementID = pAchievementID;
		}

		public int AchievementID { get { return _achievementID; }	}

	}
}
