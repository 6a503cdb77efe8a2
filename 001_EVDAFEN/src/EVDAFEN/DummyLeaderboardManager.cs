using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace EVDAFEN
{
    public class DummyLeaderboardManager : LeaderboardManager
    {
        #region implemented abstract members of LeaderboardManager

        public override bool CanFetchScores
        {
            get { return false; }
        }

        /// <summary>
        /// Reports initialization as failed through OnInitialized(false), so callers treat the
        /// leaderboard as unavailable.
        /// </summary>
        public override void Initialize()
        {
            // Initialize the necessary services and so on

            OnInitialized(false);
        }

        public override bool CanShowExternalDialog
        {
            get { return false; }
        }

        public override void SetupLeaderboard(string pId, LeaderboardOptions pOptions)
        {
            // If necessary set up a leaderboard here, otherwise ignore this method
        }

        public override void ShowExternalDialog()
        {
            // Show the platform built in leaderboard - if this platform doesn't
            // provie one, leave this empty
        }

        public override void ShowExternalDialog(string pLeaderboardId)
        {
            // Show the platform built in leaderboard - if this platform doesn't
            // provie one, leave this empty
        }

        public override void SubmitScore(string pLeaderboardId, string pName, int pScore)
        {
            // Submit a score to the website for this leaderboard
        }

        public override IEnumerable<LeaderboardEntry> GetTopEntries(string pLeaderboardId)
        {
            // Returns an empty array rather than null, so callers can enumerate without a null
            // check.
            return new LeaderboardEntry[0];
        }

        #endregion
	}
}
