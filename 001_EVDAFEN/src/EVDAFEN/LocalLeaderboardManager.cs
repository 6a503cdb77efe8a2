/*
 * Keeps leaderboards in memory, keyed by id, and stores each one as a compact JSON array of
 * name/score objects in qualeVex.Storage.leaderboards. SetupLeaderboard registers a board once and
 * loads its stored entries. SubmitScore adds a score, sorts the board by its direction, trims it
 * to MaxEntries and saves every board. Boards are also saved when the application reports a pause,
 * through the handler hooked up in Initialize.
 */
using System.Collections.Generic;
using EVDAFEN.JSON;

namespace EVDAFEN {
    public class LocalLeaderboardManager : LeaderboardManager {
        private class Leaderboard {
            public LeaderboardOptions Options;
            public List<LeaderboardEntry> Entries = new List<LeaderboardEntry>();
        }

        private Dictionary<string, Leaderboard> _leaderboards = new Dictionary<string, Leaderboard>();

        public override void Initialize() {
            qualeVex.ApplicationPausedOrResumed += OnApplicationPause;
            OnInitialized(true);
        }

        void OnApplicationPause(bool pWasPaused) {
            if(pWasPaused) {
                Save();
            }
        }

        /// <summary>
        /// Writes every registered board, not just the one that changed, and calls the storage Save
        /// once per board. A board with no entries is stored as an empty array.
        /// </summary>
        void Save() {
            foreach(var pair in _leaderboards) {
                var root = JValue.EmptyArray;

                foreach(var entry in pair.Value.Entries) {
                    var test = JValue.EmptyObject;
                    test.Add("name", entry.Name);
                    test.Add("score", entry.Score);
                    root.Add(test);
                }

                qualeVex.Storage.leaderboards.Set(pair.Key, root.Encode(JValue.EncodeMode.Compact));
                qualeVex.Storage.leaderboards.Save();
            }
        }

        void Load(string pId) {
            // The indexer throws if pId was never registered; SetupLeaderboard adds the board
            // before calling this.
            var leaderboard = _leaderboards[pId];

            if(!qualeVex.Storage.leaderboards.Has(pId)) {
                return;
            }

            var root = JValue.Decode(qualeVex.Storage.leaderboards.GetString(pId));

            foreach(var entry in root) {
                var test = new LeaderboardEntry() {
                    Name = (string)entry["name"],
                    Score = (int)entry["score"]
                };
                leaderboard.Entries.Add(test);
            }
        }

        public override bool CanFetchScores {
            get { return true; }
        }

        public override bool CanShowExternalDialog {
            get { return false; }
        }

        public override void SetupLeaderboard(string pId, LeaderboardOptions pOptions) {
            // A repeated setup for the same id is ignored, so the options from the first call stay
            // in effect.
            if(!_leaderboards.ContainsKey(pId)) {
                _leaderboards.Add(pId, new Leaderboard() { Options = pOptions });
                Load(pId);
            }
        }

        public override void ShowExternalDialog() {
        }

        public override void ShowExternalDialog(string pLeaderboardId) {
        }

        public override void SubmitScore(string pLeaderboardId, string pName, int pScore) {
            Leaderboard leaderboard;

            if(_leaderboards.TryGetValue(pLeaderboardId, out leaderboard)) {
                leaderboard.Entries.Add(new LeaderboardEntry { Name = pName, Score = pScore });

                if(leaderboard.Options.SortDirection == SortDirection.LowerIsBetter) {
                    leaderboard.Entries.Sort((a, b) => {
                        return a.Score.CompareTo(b.Score);
                    });
                } else {
                    leaderboard.Entries.Sort((a, b) => {
                        return b.Score.CompareTo(a.Score);
                    });
                }

                // For example, with MaxEntries 10 and 11 entries, RemoveRange(10, 1) drops the
                // last entry, which is the worst one after the sort.
                if(leaderboard.Entries.Count > leaderboard.Options.MaxEntries) {
                    leaderboard.Entries.RemoveRange(leaderboard.Options.MaxEntries, leaderboard.Entries.Count - leaderboard.Options.MaxEntries);
                }

                Save();
            }
        }

        public override IEnumerable<LeaderboardEntry> GetTopEntries(string pLeaderboardId) {
            Leaderboard leaderboard;

            if(_leaderboards.TryGetValue(pLeaderboardId, out leaderboard)) {
                // Returns the live list rather than a copy, so callers see later submits.
                return leaderboard.Entries;
            }

            // An unknown id gives an empty sequence instead of null.
            return new LeaderboardEntry[0];
        }
    }
}
