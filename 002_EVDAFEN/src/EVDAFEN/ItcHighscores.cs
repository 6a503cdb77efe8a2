using UnityEngine;
using EVDAFEN;
using Quaravel;

namespace EVDAFEN
{
	/// <summary>
	/// Lazy singleton wrapping the local leaderboard; it is created and initialised on first
	/// access.
	/// </summary>
	public class ItcHighscores
	{
		private static ItcHighscores _instance = null;
		
		public static ItcHighscores Instance
		{
			get
			{
				if (_instance == null)
					_instance = new ItcHighscores();
				return _instance;
			}
		}
		
		// we use a local board too for caching and as a fallback solution (for failed online calls)
		public LocalLeaderboardsService LocalBoard;
		
		// Leaderboards api for actual backend interaction (aka quaravel)
		private ILeaderboardService QuaravelBoard;
		
		private ItcHighscores()
		{
			LocalBoard = new LocalLeaderboardsService();
			LocalBoard.Initialize();
		}
		
		/// <summary>
		/// Compares only against the top local entry. A missing or empty board counts as a
		/// highscore, and a tie does not.
		/// </summary>
		public bool WouldBeHighscore(string leaderboardId, int score)
		{
			var v = LocalBoard.GetScoresSync(leaderboardId, 1, 0, 0);
			if (v == null || v.Count < 1) return true;
			return score > v[0].Score;
		}
		
		public void SubmitRound(int pFloors, int pScore, int pLongestCombo)
		{
			SubmitCategory(HighscoreCategory.SCORE,pScore);
			SubmitCategory(HighscoreCategory.FLOOR,pFloors);
			SubmitCategory(HighscoreCategory.COMBO, pLongestCombo);
		}
		
		/// <summary>
		/// A placeholder name is set before submitting so that local entries always carry a name.
		/// The score goes to the local board first, then to Quaravel.
		/// </summary>
		private void SubmitCategory(HighscoreCategory pHighscoreType, int pScore)
		{
			if (string.IsNullOrEmpty(LocalBoard.LocalPlayerName))
				LocalBoard.LocalPlayerName = "Wtf?";
			
			LocalBoard.SubmitScore(pHighscoreType.LeaderboardId, pScore);
			QuaravelManager.Instance.SubmitScore(pHighscoreType,pScore);
		}
		
		/// <summary>
		/// Returns the asset name of the theme whose Id matches the stored selection, or an empty
		/// string if none does. All themes are loaded on each call.
		/// </summary>
		public string GetThemeName ()
		{
			string id = PersistentStore.GetInstance("Character").GetString("SelectedCharacter");
			CharacterTheme[] themes = Resources.LoadAll<CharacterTheme>("Profiles/CharacterThemes");
			foreach (CharacterTheme t in themes)
			{
				if (t.Id==id) return t.name;
			}
			return string.Empty;
		}
	}
}
