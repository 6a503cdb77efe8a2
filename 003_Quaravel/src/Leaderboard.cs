/*
 * Represents one leaderboard by id. It caches the local player's rank per view and passes score
 * reads and submissions to the backend through the owning LeaderboardManager. GetLocalPlayer
 * serves cached ranks for ten minutes and otherwise asks the manager to refresh all boards, which
 * writes back through UpdatePlayerRank. A submission goes to the backend when the connection is
 * authorized; when it is not, or the backend returns no ranks, the score goes to the manager's
 * offline store and the result is Pending. The comparator type decides which of two scores is
 * better, both for callers and for the manager's offline-score bookkeeping.
 */
using System;
using System.Collections.Generic;
using Quaravel.JSON;
using UnityEngine;

#pragma warning disable 0162

namespace Quaravel
{
    public class Leaderboard
    {
        public string Id { get { return _id; } }

        /// <summary>
        /// Cached local-player ranks younger than this are served without a backend call; older
        /// ones trigger a full refresh through the manager.
        /// </summary>
        private static readonly TimeSpan RankRefreshInterval = TimeSpan.FromMinutes(10);

        private readonly string _id;
        private readonly LeaderboardManager _manager;

        // Cached leaderboard meta and status

        private LeaderboardComparatorType _comparatorType;
        /// <summary>
        /// Keyed by view, so each view holds at most one entry, and a later update for the same
        /// view replaces the earlier one.
        /// </summary>
        private Dictionary<LeaderboardViewType, LeaderboardEntry> _localPlayerRanks = new Dictionary<LeaderboardViewType,LeaderboardEntry>();
        /// <summary>
        /// Set by every UpdatePlayerRank call, including the empty-list call the manager uses to
        /// mark a board fresh after a refresh.
        /// </summary>
        private DateTime _localPlayerRankLastUpdated;

        internal Leaderboard(LeaderboardManager manager, string id, LeaderboardComparatorType comparatorType)
        {
            _manager = manager;
            _id = id;
            _comparatorType = comparatorType;
        }

        // Local player methods

        public Async<LeaderboardEntry> GetLocalPlayer(LeaderboardViewType forView)
        {
            // Example: ranks stored five minutes ago are returned directly, while after eleven
            // minutes the manager refresh runs first. A view with no stored rank inside the
            // interval yields a completed null rather than a refresh.
            if (DateTime.Now - _localPlayerRankLastUpdated < RankRefreshInterval)
            {
                LeaderboardEntry rank;
                if (!_localPlayerRanks.TryGetValue(forView, out rank))
                {
                    rank = null;
                }
                return Async.MakePrecompleted(rank);
            }

            // The manager shares one in-flight refresh across all boards, and that refresh fills
            // this board's dictionary before this continuation reads it; the view may still be
            // absent, giving null.
            return _manager.RefreshLeaderboardRanks().Then<LeaderboardEntry>(() =>
            {
                LeaderboardEntry result;
                if (!_localPlayerRanks.TryGetValue(forView, out result))
                {
                    result = null;
                }
                return result;
            });
        }

        internal void ClearLocalPlayerRanks()
        {
            _localPlayerRanks.Clear();
            // Backdating by a month puts the timestamp beyond the refresh interval, so the next
            // GetLocalPlayer call goes to the backend.
            _localPlayerRankLastUpdated = DateTime.Now.AddMonths(-1);
        }

        internal void UpdatePlayerRank(LeaderboardEntry rank)
        {
            _localPlayerRanks[rank.View] = rank;
            _localPlayerRanks[rank.View] = rank;

            _localPlayerRankLastUpdated = DateTime.Now;
        }

        /// <summary>
        /// Applies each entry and stamps the time even when the list is empty, which is how a board
        /// with no rank is still marked as refreshed.
        /// </summary>
        internal void UpdatePlayerRank(IEnumerable<LeaderboardEntry> ranks)
        {
            foreach (var rank in ranks)
            {
                UpdatePlayerRank(rank);
            }
            _localPlayerRankLastUpdated = DateTime.Now;
        }

        // Properties and Getters

        public LeaderboardComparatorType LeaderboardComparatorType
        {
            get { return _comparatorType; }
            set { _comparatorType = value; }
        }

        /// <summary>
        /// Resolved on each access, so it follows whatever backend the manager's Connect holds at
        /// call time.
        /// </summary>
        private IBackend Backend { get { return _manager.Connect.Backend; } }

        public Async<List<LeaderboardEntry>> GetScores(LeaderboardViewType view)
        {
            // Passes -1 for both start and limit; the backend call decides how those values are
            // read.
            return GetScores(view, -1, -1);
        }

        public Async<List<LeaderboardEntry>> GetScores(LeaderboardViewType view, int start, int limit)
        {
            // Before the scores are handed back, each user returned with them is pushed into the
            // Users store so later lookups see that info.
            return Backend.GetLeaderboardScores(_id, view, start, limit).Then<List<LeaderboardEntry>>((LeaderboardScoresResult result) =>
            {
                foreach (var kvp in result.Users)
                {
                    if (Connect.EnableDebugLogging) { Debug.Log("Updating info for user " + kvp.Value.UserId + ": " + kvp); }
                    _manager.Connect.Users.UpdateUserInfo(kvp.Value);
                }

                return result.Scores;
            });
        }

        public Async<SubmitScoreResult> SubmitScore(SecureInt score)
        {
            // An inconsistent SecureInt is neither sent nor stored offline; the caller gets an
            // already-completed Failed result.
            if (score.IsConsistent)
            {
                return SubmitScore(score.Value);
            }
            Debug.LogError("Secure score is not consistent");
            return Async.MakePrecompleted<SubmitScoreResult>(new SubmitScoreResult(SubmitScoreResult.ResultStatus.Failed));
        }

        public Async<SubmitScoreResult> SubmitScore(SecureInt score, SecureInt secondaryScore)
        {
            if (score.IsConsistent && secondaryScore.IsConsistent)
            {
                return SubmitScore(score.Value, secondaryScore.Value);
            }
            Debug.LogError("Secure score is not consistent");
            return Async.MakePrecompleted<SubmitScoreResult>(new SubmitScoreResult(SubmitScoreResult.ResultStatus.Failed));
        }

        public Async<SubmitScoreResult> SubmitScore(int score)
        {
            return SubmitScore(score, 0);
        }

        public Async<SubmitScoreResult> SubmitScore(int score, int secondaryScore)
        {
            // Three outcomes: authorized with ranks returned gives Completed with those ranks;
            // authorized with null ranks stores the score offline and gives Pending; not
            // authorized does the same without contacting the server.
            if (_manager.Connect.IsAuthorized)
            {
                return Backend.SubmitLeaderboardScore(_id, score, secondaryScore).Then<SubmitScoreResult>(
                    (List<LeaderboardEntry> ranks) =>
                    {
                        if (ranks != null)
                        {
                            // Dispatch marketing event
                            ScoreBundle lMarketingBundle = new ScoreBundle();
                            lMarketingBundle.Add(this._id, score, secondaryScore);
                            this._manager.DispatchLeaderboardSubmittedMarketingEvent(lMarketingBundle, ranks);

                            // This result completes only after the local user and their info are
                            // resolved, so each returned rank carries the local user's info before
                            // it reaches the cache or the caller.
                            Async<SubmitScoreResult> submitScoreAsync = new Async<SubmitScoreResult>();
                            _manager.Connect.Users.GetLocalUser().Wait((pLocalUser) => 
                            {
                                if (pLocalUser != null) 
                                {
                                    pLocalUser.GetUserInfo().Wait((pLocalUserInfo) => 
                                    {
                                        // Without user info the ranks are still returned as
                                        // Completed but are not written into the local rank cache.
                                        if (pLocalUserInfo != null)
                                        {
                                            foreach (var rank in ranks)
                                            {
                                                rank.User = pLocalUserInfo;
                                            }
                                            UpdatePlayerRank(ranks);
                                        }

                                        submitScoreAsync.Complete(new SubmitScoreResult(SubmitScoreResult.ResultStatus.Completed, ranks));
                                    });
                                } 
                                else 
                                {
                                    submitScoreAsync.Complete(new SubmitScoreResult(SubmitScoreResult.ResultStatus.Completed, ranks));
                                }
                            });
                            return submitScoreAsync;
                        }
                        // The offline store keeps only the better of this and any earlier pending
                        // score for the board, as decided by CompareEntries.
                        _manager.AddOfflineScore(_id, score, secondaryScore);
                        return Async.MakePrecompleted(new SubmitScoreResult(SubmitScoreResult.ResultStatus.Pending));
                    }
                );
            }

            // No point in attempting to reach server, store locally and sync on login
            _manager.AddOfflineScore(_id, score, secondaryScore);
            return Async.MakePrecompleted(new SubmitScoreResult(SubmitScoreResult.ResultStatus.Pending));
        }

        private delegate int ScoreComparatorDelegate(int aScore, int aSecondaryScore, int bScore, int bSecondaryScore);

        /// <summary>
        /// Negative means a ranks ahead of b, positive means b ranks ahead, zero is a tie; only the
        /// primary scores take part. Any comparator value other than LowerIsBetter falls through to
        /// higher-is-better.
        /// </summary>
        private ScoreComparatorDelegate ScoreComparator
        {
            get
            {
                switch (_comparatorType)
                {
                    case LeaderboardComparatorType.LowerIsBetter:
                        // Example: a=3, b=5 gives -2, so 3 is the better score.
                        return (aScore, aSecondaryScore, bScore, bSecondaryScore) => aScore - bScore;
                    case LeaderboardComparatorType.HigherIsBetter:
                    default:
                        // Example: a=7, b=5 gives 5-7=-2, so 7 is the better score.
                        return (aScore, aSecondaryScore, bScore, bSecondaryScore) => bScore - aScore;
                }
            }
        }

        /// <summary>
        /// The comparator is rebuilt from the current comparator type on every call, so setting
        /// LeaderboardComparatorType takes effect at once.
        /// </summary>
        public int CompareEntries(int aScore, int aSecondaryScore, int bScore, int bSecondaryScore)
        {
            return ScoreComparator(aScore, aSecondaryScore, bScore, bSecondaryScore);
        }

        /// <summary>
        /// Maps a view to its string name, and an unlisted value gives null; StringToViewType
        /// reverses this for the six listed names.
        /// </summary>
        public static string ViewTypeToString(LeaderboardViewType view)
        {
            switch (view)
            {
                case LeaderboardViewType.Alltime:
                    return "global";
                case LeaderboardViewType.Daily:
                    return "dailyGlobal";
                case LeaderboardViewType.Weekly:
                    return "weeklyGlobal";
                case LeaderboardViewType.Contacts:
                    return "contacts";
                case LeaderboardViewType.WeeklyContacts:
                    return "weeklyContacts";
                case LeaderboardViewType.DailyContacts:
                    return "dailyContacts";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Any unrecognized string, including null, maps to Alltime, so the round trip is exact
        /// only for the six listed names.
        /// </summary>
        public static LeaderboardViewType StringToViewType(string view)
        {
            switch (view)
            {
                case "global":
                default:
                    return LeaderboardViewType.Alltime;
                case "dailyGlobal":
                    return LeaderboardViewType.Daily;
                case "weeklyGlobal":
                    return LeaderboardViewType.Weekly;
                case "contacts":
                    return LeaderboardViewType.Contacts;
                case "dailyContacts":
                    return LeaderboardViewType.DailyContacts;
                case "weeklyContacts":
                    return LeaderboardViewType.WeeklyContacts;
            }
        }
    }
}
