namespace Quaravel
{
	/// <summary>
	/// Indicates which table of the leaderboard to fetch.
	/// </summary>
	public enum LeaderboardViewType
	{
		/// <summary>
		/// Fetch the alltime leaderboard scores.
		/// </summary>
		Alltime = 0,
		/// <summary>
		/// Fetch the daily leaderboard scores.
		/// </summary>
		Daily = 1,
		/// <summary>
		/// Fetch the weekly leaderboard scores.
		/// </summary>
		Weekly = 2,
		/// <summary>
		/// Fetch the contact leaderboard (alltime).
		/// </summary>
		Contacts = 3,
		/// <summary>
		/// Fetch the contact leaderboard (weekly).
		/// </summary>
		WeeklyContacts = 4,
		/// <summary>
		/// Fetch the contact leaderboard (daily).
		/// </summary>
		DailyContacts = 5,
	}
}
