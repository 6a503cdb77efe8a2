/*
 * Fixed set of three highscore categories. Each one pairs a leaderboard id, a localized text key
 * and an event id. The constructor is private, so SCORE, FLOOR and COMBO are the only instances
 * and can be compared by reference.
 */
namespace EVDAFEN
{
	public class HighscoreCategory
	{
		public static readonly HighscoreCategory SCORE = new HighscoreCategory("bestScore", "hs.score", "HiscoreScore");
		public static readonly HighscoreCategory FLOOR = new HighscoreCategory("highestFloor", "hs.floors", "HiscoreFloors");
		public static readonly HighscoreCategory COMBO = new HighscoreCategory("bestCombo", "hs.combo", "HiscoreCombo");

		
		private string _leaderboardId;
		private string _localizedTextKey;
		private string _eventId;
		
		private HighscoreCategory (string leaderboardId, string localizedTextKey, string eventId)
		{
			_leaderboardId = leaderboardId;
			_localizedTextKey = localizedTextKey;
			_eventId = eventId;
		}
		
		public string LeaderboardId
		{
			get { return _leaderboardId; }
		}
		public string LocalizedTextKey
		{
			get { return _localizedTextKey; }
		}
		public string EventId
		{
			get { return _eventId; }
		}
	}
}
