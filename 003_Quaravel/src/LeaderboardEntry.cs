/*
 * Holds one leaderboard row: board id, view, rank, primary and secondary score, and an optional
 * user. Two factories build entries from JSON, one for a view listing where the caller supplies
 * the view, and one for rank info that names its own view; callers attach the user afterwards.
 */
using System;
using System.Linq;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
    /// <summary>
    /// A class to hold a leaderboard entry, such as returned from a view score call
    /// </summary>
    public class LeaderboardEntry
    {
        // Private Fields

        private string _leaderboardId;
        private UserInfo _user;
        private LeaderboardViewType _view;
        private int _rank;
        private int _score;
        private int _secondaryScore;

        // Constructors

        internal LeaderboardEntry()
        {
            _view = LeaderboardViewType.Alltime;
            _rank = 0;
            _user = null;
            _score = 0;
            _secondaryScore = 0;
        }

        public LeaderboardEntry(string leaderboardId, LeaderboardViewType view, int rank, UserInfo user, int score, int secondaryScore)
        {
            _leaderboardId = leaderboardId;
            _view = view;
            _rank = rank;
            _user = user;
            _score = score;
            _secondaryScore = secondaryScore;
        }

        // Properties

        public string LeaderboardId { get { return _leaderboardId; } }

        public LeaderboardViewType View { get { return _view; } set { _view = value; } }

        public int Rank { get { return _rank; } set { _rank = value; } }

        public int Score { get { return _score; } }

        public int SecondaryScore { get { return _secondaryScore; } }

        public UserInfo User { get { return _user; } set { _user = value; } }

        /// <summary>
        /// The view comes from the caller, and rank and both scores become 0 when the JSON yields
        /// no integer.
        /// </summary>
        public static LeaderboardEntry FromLeaderboardView(string leaderboardId, LeaderboardViewType view, JValue json)
        {
            LeaderboardEntry entry = new LeaderboardEntry();
            entry._user = null;
            entry._view = view;
            entry._leaderboardId = leaderboardId;
            entry._rank = json["rank"].IntValue ?? 0;
            entry._score = json["score"]["primary"].IntValue ?? 0;
            entry._secondaryScore = json["score"]["secondary"].IntValue ?? 0;
            return entry;
        }

        public static LeaderboardEntry FromRankInfo(string leaderboardId, JValue json)
        {
            LeaderboardEntry entry = new LeaderboardEntry();
            entry._user = null;
            entry._leaderboardId = leaderboardId;
            // The view comes from the row's "name" string, and names StringToViewType does not
            // know become Alltime.
            entry._view = Leaderboard.StringToViewType(json["name"].StringValue);
            entry._rank = json["rank"].IntValue ?? 0;
            entry._score = json["score"]["primary"].IntValue ?? 0;
            entry._secondaryScore = json["score"]["secondary"].IntValue ?? 0;
            return entry;
        }

        public override string ToString()
        {
            // Example: board "lb", Daily, rank 3, user 42 and scores 100/5 print as [lb/Daily #3.
            // User42: 100/5]; a missing user prints ??? in place of the id.
            return String.Format("[{0}/{1} #{2}. User{5}: {3}/{4}]", LeaderboardId, View, Rank, Score, SecondaryScore, User != null ? User.UserId : "???");
        }
    }
}
