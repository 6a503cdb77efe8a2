namespace Quaravel
{
	/// <summary>
	/// Indicates how the scores of a leaderboard should be interpreted.
	/// </summary>
	public enum LeaderboardComparatorType
	{
		/// <summary>
		/// Scores should be sorted in descending order (highest is best).
		/// </summary>
		HigherIsBetter = 0,
		/// <summary>
		/// Scores should be sorted in ascending order (lowest is best).
		/// </summary>
		LowerIsBetter = 1,
	}
}
