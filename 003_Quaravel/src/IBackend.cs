using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
	public interface IBackend
	{
		string ClientId
		{
			set;
		}

		AccessToken AccessToken
		{
			set;
		}

		/// <summary>
		/// IUserBackend has the current form of the user queries marked obsolete below.
		/// </summary>
		Async<AccessToken> RefreshAccessToken();

		Async<GroupInfo> FetchGroupInformation(string pGroupID);

		Async<List<GroupMemberInfo>> FetchGroupMembersInformation(string pGroupID);

		Async<List<int>> GetAchievements();

		Async<AchievementInfo> GetAchievementInfo(int pAchievementID);

		/// <summary>
		/// Award a user a single standard achievement with the given ID
		/// </summary>
		/// <param name="achievementId">The id of the achievement to award.</param>
		/// <returns>A task holding True on success, False on failure.</returns>
		Async<bool> AwardAchievement(int achievementId);

		/// <summary>
		/// Submit a batch of achievement to a user and return True if they were all accepted
		/// </summary>
		/// <param name="pAchievements"></param>
		/// <returns>A task holding True if all submitted achievement were awarded, False otherwise, including an empty achievementlist.</returns>
		Async<bool> BatchAwardAchievements(List<int> pAchievements);
		
		/// <summary>
		/// Takes a single achievement id, like AwardAchievement.
		/// </summary>
		Async<bool> AwardFlexiAchievement(int achievementID);

		Async<List<LeaderboardEntry>> GetLeaderboardRanks();

		/// <summary>
		/// Fetches a range of leaderboard entries - limited to a maximum of 100 entries.  Use the `start` parameter to fetch entries from further down the leaderboard.
		/// </summary>
		/// <param name="id">The leaderboard to get the scores for.</param>
		/// <param name="view">Which table within the given leaderboard to fetch.</param>
		/// <param name="start">Starting position within the table - the 1st entry is position 1.</param>
		/// <param name="limit">Number of records to return.  Limited to a maximum of 100.</param>
		/// <returns>A result structure, containing the leaderboard id, a list of scores, and a value indicating how to interpret those scores.  Could return null.</returns>
		Async<LeaderboardScoresResult> GetLeaderboardScores(string id, LeaderboardViewType view, int start, int limit);

		/// <summary>
		/// Returns a list of leaderboard entries, as SubmitLeaderboardScores does.
		/// </summary>
		Async<List<LeaderboardEntry>> SubmitLeaderboardScore(string leaderboardId, int score, int secondaryScore);

		Async<List<LeaderboardEntry>> SubmitLeaderboardScores(ScoreBundle scores);

		[System.Obsolete("Access through IUserBackend.FetchUserInformation")]
		Async<UserInfo> FetchUserInformation(string userIdOrToken);

		[System.Obsolete("Access through IUserBackend.FetchUserContacts")]
		Async<List<UserInfo>> FetchUserContacts(string pUserIdOrToken);

		[System.Obsolete("Access through IUserBackend.FetchUserGroups")]
		Async<List<UserGroupResponse>> FetchUserGroups(string pUserId);

		/// <summary>
		/// The IUserBackend version returns a TextureContainer instead of a Texture2D.
		/// </summary>
		[System.Obsolete("Access through IUserBackend.FetchUserAvatar")]
		Async<Texture2D> FetchUserAvatar(string userId);
	}
}
