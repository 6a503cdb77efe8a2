/*
 * Owns the Leaderboard objects, the refresh of the local player's ranks and a store of scores that
 * could not be submitted. Unsubmitted scores go into a per-board dictionary of SecureInt pairs
 * that keeps only the better score per board. The store is persisted to user storage as a binary
 * blob and reloaded at construction. StartSyncScores submits the whole store as one bundle, puts
 * scores back on failure and, unless ManualSync is set, schedules a retry after 60 seconds.
 * RefreshLeaderboardRanks fetches all local ranks in one call and shares that call between
 * concurrent callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Quaravel.Marketing;
using UnityEngine;

namespace Quaravel
{
    public class LeaderboardManager
    {
        private const string OfflineScoreStorageKey = "OfflineScores";
        private const string LeaderboardSettingsResourceName = "QuaravelLeaderboardSettings";
        /// <summary>
        /// Seconds passed to Timer.Delay before a failed or incomplete sync is tried again.
        /// </summary>
        private const float TimeBetweenSyncRetries = 60f;

        private Connect _connect;
        /// <summary>
        /// Counts StartSyncScores calls whose sync has not yet reached PostSyncScores; a retry is
        /// only scheduled once it drops to zero.
        /// </summary>
        private int _syncingScoresCount;
        private Connect.Options _options;

        private Cache<Leaderboard> _leaderboards = new Cache<Leaderboard>();
        private Dictionary<string, LeaderboardSettings> _settings;

        /// <summary>
        /// Board id mapped to a two-element array, with the primary score at index 0 and the
        /// secondary at index 1.
        /// </summary>
        private Dictionary<string, SecureInt[]> _offlineScores = new Dictionary<string, SecureInt[]>();
        private MarketingEventDispatcher _marketingEventDispatcher;

        internal LeaderboardManager(Connect connect, Connect.Options options, MarketingEventDispatcher pMarketingEventDispatcher)
        {
            _connect = connect;
            _options = options;
            _marketingEventDispatcher = pMarketingEventDispatcher;

            // Offline scores load first, then the sort-order settings that GetLeaderboard reads
            // when it creates boards.
            ReloadLocalData();
            LoadSettings();//In memory settings initialized here
        }

        internal Connect Connect { get { return _connect; } }

        // Public Interface

        public bool HasUnsyncedScores { get { return _offlineScores.Count > 0; } }

        // Internal callbacks

        internal void ClearLocalData()
        {
            // Clears cached ranks on the boards created so far and drops all unsynced scores,
            // which also removes them from storage.
            foreach (var leaderboard in _leaderboards)
            {
                leaderboard.ClearLocalPlayerRanks();
            }
            ClearUnsyncedScores();
        }

        public Leaderboard GetLeaderboard(string leaderboardId)
        {
            // Boards are created on first request and reused afterwards; the sort order comes from
            // the settings resource and is higher-is-better when the settings or the board's entry
            // are absent.
            var leaderboard = _leaderboards.Get(leaderboardId);
            if (leaderboard == null)
            {
                LeaderboardSettings meta = null;
                if (_settings != null)
                {
                    _settings.TryGetValue(leaderboardId, out meta);
                }
                leaderboard = new Leaderboard(this, leaderboardId, meta != null ? meta.SortOrder : LeaderboardComparatorType.HigherIsBetter);
                _leaderboards.Update(leaderboardId, leaderboard);
            }

            return leaderboard;
        }

        // Backend

        private Async _refreshLeaderboardsAsr;

        /// <summary>
        /// While a refresh is running every caller receives the same Async, so several boards
        /// asking at once cause one backend request.
        /// </summary>
        internal Async RefreshLeaderboardRanks()
        {
            if (_refreshLeaderboardsAsr != null)
            {
                return _refreshLeaderboardsAsr;
            }

            _refreshLeaderboardsAsr = new Async();
            var resultAsr = _refreshLeaderboardsAsr;
            _connect.Backend.GetLeaderboardRanks().Wait((ranks) =>
            {
                _connect.Users.GetLocalUser().Wait((pLocalUser) => 
                {
                    // A null rank list is treated as empty so the loops below simply run over no
                    // entries.
                    if (ranks == null)
                    {
                        ranks = new List<LeaderboardEntry>();
                    }

                    if (pLocalUser != null) 
                    {
                        pLocalUser.GetUserInfo().Wait((localUserInfo) => 
                        {
                            foreach (var rank in ranks)
                            {
                                rank.User = localUserInfo;
                            }

                            // Ranks are applied only when a local user exists; otherwise the
                            // refresh completes without changing any cache or timestamp.
                            UpdateLocalRanksWith(ranks);

                            // Mark all leaderboards as freshly updated
                            foreach (var leaderboard in _leaderboards)
                            {
                                // The empty list changes no ranks but stamps each board's update
                                // time, so boards without a rank still count as fresh for ten
                                // minutes.
                                leaderboard.UpdatePlayerRank(new List<LeaderboardEntry>());
                            }
                            // The shared field is cleared before Complete so that a continuation
                            // starting another refresh gets a new request instead of this finished
                            // one.
                            var resultAsrCache = _refreshLeaderboardsAsr;
                            _refreshLeaderboardsAsr = null;
                            resultAsrCache.Complete();
                        });
                    }
                    else 
                    {
                        var resultAsrCache = _refreshLeaderboardsAsr;
                        _refreshLeaderboardsAsr = null;
                        resultAsrCache.Complete();
                    }
                });
            });
            return resultAsr;
        }

        private void UpdateLocalRanksWith(List<LeaderboardEntry> ranks)
        {
            foreach (var rank in ranks)
            {
                // GetLeaderboard creates the board when needed, so ranks for boards nobody has
                // requested yet are still cached.
                var lb = GetLeaderboard(rank.LeaderboardId);
                if (lb != null)
                {
                    if (Connect.EnableDebugLogging) { Debug.Log("Updating player rank on " + lb.Id + " to " + rank); }
                    lb.UpdatePlayerRank(rank);
                }
            }
        }

        internal void AddOfflineScore(string leaderboardId, int score, int secondaryScore)
        {
            // Check if we already have an offline score that exceeds this, and keep that instead
            bool doStore = true;
            // Example, higher-is-better with 100 pending: a new 120 gives 100-120=-20, below zero,
            // so it replaces the old one; a new 100 or 90 is dropped and nothing is saved or
            // synced.
            if (_offlineScores.ContainsKey(leaderboardId))
            {
                var oldScore = _offlineScores[leaderboardId];
                doStore = GetLeaderboard(leaderboardId).CompareEntries(score, secondaryScore, oldScore[0].Value, oldScore[1].Value) < 0;
            }

            if (doStore)
            {
                _offlineScores[leaderboardId] = new SecureInt[] { new SecureInt(score), new SecureInt(secondaryScore) };
                SaveLocalData();
                if (Connect.EnableDebugLogging) { Debug.Log(string.Format("Saved new result {1} on leaderboard {0} to disk for future sync", leaderboardId, score));}

                // Without ManualSync, each stored score starts a sync attempt right away.
                if ((_options & Connect.Options.ManualSync) == 0)
                {
                    StartSyncScores();
                }
            }
        }

        public void ClearUnsyncedScores()
        {
            _offlineScores.Clear();
            SaveLocalData();
        }

        public void StartSyncScores()
        {
            // Incremented on every call; PostSyncScores decrements it on both paths below.
            _syncingScoresCount++;

            // An unauthorized connection or an empty store skips the request and goes straight to
            // the retry decision.
            if (_connect.IsAuthorized && _offlineScores.Count > 0)
            {
                SyncScores().Wait(() => { PostSyncScores(); });
            }
            else
            {
                PostSyncScores();
            }
        }

        private Async SyncScores()
        {
            if (Connect.EnableDebugLogging) { Debug.Log("Attempting to sync offline scores"); }

            ScoreBundle bundle = new ScoreBundle();
            foreach (var kvp in _offlineScores)
            {
                bundle.Add(kvp.Key, kvp.Value[0].Value, kvp.Value[1].Value);
            }

            // Build bundle and clear offline scores immediately; if the submission fails
            // the submitted scores are put back
            var submittedScores = _offlineScores;
            // Swapping in a new dictionary lets AddOfflineScore keep storing scores while the
            // request is out without mixing them into this bundle.
            _offlineScores = new Dictionary<string, SecureInt[]>();

            return _connect.Backend.SubmitLeaderboardScores(bundle).Then((List<LeaderboardEntry> ranks) =>
            {
                // A null or empty rank list counts as failure.
                if (ranks != null && ranks.Count > 0)
                {
                    if (Connect.EnableDebugLogging) { Debug.Log("Synced offline scores OK"); }
                    DispatchLeaderboardSubmittedMarketingEvent(bundle, ranks);
                    // Persists the store as it is now, holding only scores added during the
                    // request, or deletes the key when there are none.
                    SaveLocalData();
                    return _connect.Users.GetLocalUser().Then((User localUser) => {
                        localUser.GetUserInfo().Then((UserInfo localUserInfo) => {
                            foreach (var rank in ranks)
                            {
                                rank.User = localUserInfo;
                            }
                            UpdateLocalRanksWith(ranks);
                        });
                    });
                }

                if (Connect.EnableDebugLogging) { Debug.Log("Failed sync offline scores"); }

                foreach (var kvp in submittedScores)
                {
                    // If the same board got a new offline score during the request, the better of
                    // the two is kept.
                    SecureInt[] newer;
                    // Example, higher-is-better: submitted 80 against a newer 90 gives 90-80=10,
                    // at least zero, so 90 stays; submitted 95 against a newer 90 gives -5, so 95
                    // is put back.
                    if (_offlineScores.TryGetValue(kvp.Key, out newer) &&
                        GetLeaderboard(kvp.Key).CompareEntries(kvp.Value[0].Value, kvp.Value[1].Value, newer[0].Value, newer[1].Value) >= 0)
                    {
                        continue;
                    }
                    _offlineScores[kvp.Key] = kvp.Value;
                }
                SaveLocalData();

                return Async.MakePrecompleted();
            });
        }

        internal void DispatchLeaderboardSubmittedMarketingEvent(ScoreBundle pBundle, List<LeaderboardEntry> pRanks)
        {
            // Dispatch marketing event
            LeaderboardScoreSubmittedEventArgs lArgs = new LeaderboardScoreSubmittedEventArgs(pBundle, pRanks);
            _marketingEventDispatcher.Dispatch(MarketingEventType.LeaderboardScoreSubmitted, lArgs);
        }

        // Private Helpers

        private void PostSyncScores()
        {
            _syncingScoresCount--;
            // A retry is scheduled only when no other sync is pending, scores remain, no retry
            // timer is still running and the connection is authorized.
            if (_syncingScoresCount > 0 || _offlineScores.Count == 0 || !_retrySyncOperation.IsCompleted || !_connect.IsAuthorized)
            {
                return;
            }

            if ((_options & Connect.Options.ManualSync) == 0)
            {
                _retrySyncOperation = Timer.Delay(TimeBetweenSyncRetries, StartSyncScores);
            }
        }

        /// <summary>
        /// Starts completed so that the first PostSyncScores check is able to schedule a retry.
        /// </summary>
        private Async _retrySyncOperation = Async.MakePrecompleted();

        private void SaveLocalData()
        {
            // NoSavedData makes both saving and loading no-ops, so offline scores then live only
            // in memory.
            if ((_options & Connect.Options.NoSavedData) == Connect.Options.NoSavedData)
            {
                return;
            }

            if (_offlineScores.Count == 0)
            {
                _connect.UserData.Storage.Delete(OfflineScoreStorageKey);
            }
            else
            {
                MemoryStream stream = new MemoryStream();
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // Layout: entry count as Int32, then for each board its id string, a byte
                    // holding the value count and that many Int32 values; ReloadLocalData reads
                    // the same order, so the two must change together.
                    writer.Write(_offlineScores.Count);
                    foreach (var entry in _offlineScores)
                    {
                        writer.Write(entry.Key);
                        writer.Write((byte)entry.Value.Length);
                        foreach (var value in entry.Value)
                        {
                            // Reading Value on an inconsistent SecureInt logs an error and writes
                            // 0.
                            writer.Write(value.Value);
                        }
                    }
                }
                // MemoryStream.ToArray still works after the writer has closed the stream.
                _connect.UserData.Storage.Set(OfflineScoreStorageKey, stream.ToArray());
            }
            _connect.UserData.Save();
        }

        private void LoadSettings()
        {
            // Null when the resource is missing or not a JSON object; GetLeaderboard then falls
            // back to higher-is-better.
            _settings = LeaderboardSettings.LoadFromResource(LeaderboardSettingsResourceName);
        }

        internal void ReloadLocalData()
        {
            // Cleared before the NoSavedData check, so a reload with saving disabled leaves the
            // store empty.
            _offlineScores.Clear();

            if ((_options & Connect.Options.NoSavedData) == Connect.Options.NoSavedData)
            {
                return;
            }

            if (_connect.UserData.Storage.Has(OfflineScoreStorageKey))
            {
                MemoryStream stream = new MemoryStream(_connect.UserData.Storage.GetBytes(OfflineScoreStorageKey));
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    int count = reader.ReadInt32();
                    while (count-- > 0)
                    {
                        string board = reader.ReadString();
                        // Read as a single byte to match the count SaveLocalData writes.
                        byte valuesCount = reader.ReadByte();
                        var scores = new SecureInt[valuesCount];
                        for (int valueIndex = 0; valueIndex < valuesCount; valueIndex++)
                        {
                            scores[valueIndex] = new SecureInt(reader.ReadInt32());
                        }
                        // Dictionary.Add throws if the same board id appears twice in the blob.
                        _offlineScores.Add(board, scores);
                    }
                }
            }
        }
    }
}
