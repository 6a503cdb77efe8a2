/*
 * Pairs a submitted ScoreBundle with the leaderboard entries that go with it. The list is stored
 * and returned as the same reference, so changes through Ranks affect the stored list.
 */
using System;
using System.Collections.Generic;

namespace Quaravel.Marketing{
	
	
	class LeaderboardScoreSubmittedEventArgs : EventArgs{
		
		private ScoreBundle _submittedBundle;
		private List<LeaderboardEntry> _ranks;

        public LeaderboardScoreSubmittedEventArgs(ScoreBundle pSubmittedBundle,
            List<LeaderboardEntry> pRanks)
		{
			_submittedBundle = pSubmittedBundle;
			_ranks = pRanks;
		}			
		
		public ScoreBundle SubmittedBundle{ get{ return _submittedBundle; } }
		public List<LeaderboardEntry> Ranks{ get{ return _ranks; } }
		
	}
}
