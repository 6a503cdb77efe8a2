using System.Collections.Generic;

namespace EVDAFEN
{
	/// <summary>
	/// A board of scores under leaderboard ids, submitted for the local player.
	/// </summary>
	public interface ILeaderboardService
	{
		void Initialize();
		void SubmitScore(string pLeaderboardId, int pScore);
		List<LeaderboardManager.LeaderboardEntry> GetScoresSync(string pLeaderboardId, int pCount, int pOffset, int pTimeScope);
	}
}
