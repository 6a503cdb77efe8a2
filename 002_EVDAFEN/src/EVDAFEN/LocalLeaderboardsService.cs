using System.Collections.Generic;

namespace EVDAFEN
{
	/// <summary>
	/// The device's own boards, kept by the framework's local leaderboard manager: best first, at most
	/// MaxEntries per board, saved in the leaderboards storage.
	/// </summary>
	public class LocalLeaderboardsService : ILeaderboardService
	{
		public const int MaxEntries = 10;

		private LeaderboardManager _manager;

		public string LocalPlayerName { get; set; }

		public void Initialize()
		{
			_manager = LeaderboardManager.Instance;
			_manager.Initialize();
		}

		public void SubmitScore(string pLeaderboardId, int pScore)
		{
			Setup(pLeaderboardId);
			_manager.SubmitScore(pLeaderboardId, LocalPlayerName, pScore);
		}

		/// <summary>
		/// Up to pCount entries from rank pOffset on. Local boards keep all-time scores only, so every
		/// time scope reads the same entries.
		/// </summary>
		public List<LeaderboardManager.LeaderboardEntry> GetScoresSync(string pLeaderboardId, int pCount, int pOffset, int pTimeScope)
		{
			Setup(pLeaderboardId);
			List<LeaderboardManager.LeaderboardEntry> entries = new List<LeaderboardManager.LeaderboardEntry>(_manager.GetTopEntries(pLeaderboardId));
			if (pOffset >= entries.Count)
			{
				return new List<LeaderboardManager.LeaderboardEntry>();
			}
			return entries.GetRange(pOffset, System.Math.Min(pCount, entries.Count - pOffset));
		}

		private void Setup(string pLeaderboardId)
		{
			LeaderboardManager.LeaderboardOptions options = new LeaderboardManager.LeaderboardOptions();
			options.SortDirection = LeaderboardManager.SortDirection.HigherIsBetter;
			options.MaxEntries = MaxEntries;
			_manager.SetupLeaderboard(pLeaderboardId, options);
		}
	}
}
