/*
 * Turns a view's JSON "positions" array into leaderboard entries plus a lookup of the users they
 * reference, keyed by user id string.
 */
using System.Collections.Generic;
using Quaravel.JSON;

namespace Quaravel
{
    /// <summary>
    /// A collection of data returned by score fetching to the server
    /// </summary>
    public class LeaderboardScoresResult
    {
        public List<LeaderboardEntry> Scores { get; private set; }
        public Dictionary<string, UserInfo> Users { get; private set; }

        /// <summary>
        /// Both collections start empty, so a payload with no positions yields empty collections
        /// rather than null.
        /// </summary>
        public LeaderboardScoresResult()
        {
            Scores = new List<LeaderboardEntry>();
            Users = new Dictionary<string, UserInfo>();
        }

        public LeaderboardScoresResult(string leaderboardId, LeaderboardViewType view, JValue payload)
            : this()
        {
            foreach (var position in payload["positions"])
            {
                var entry = LeaderboardEntry.FromLeaderboardView(leaderboardId, view, position);
                // Positions without an id get no user; positions sharing an id share one UserInfo,
                // built from the first such position.
                var userId = position["id"].LongValue;
                if (userId != null)
                {
                    UserInfo user;
                    if (!Users.TryGetValue(userId.ToString(), out user))
                    {
                        user = new UserInfo(position);
                        Users.Add(userId.ToString(), user);
                    }

                    entry.User = user;
                }
                Scores.Add(entry);
            }
        }
    }
}
