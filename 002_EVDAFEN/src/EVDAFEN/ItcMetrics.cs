/*
 * Builds and sends analytics events. Callers name an event and choose standard parameters by flag.
 * GetStandardParameters reads those values from the active player profile, the settings and the
 * device, and the segment helpers turn raw counts into coarse buckets. Everything is then
 * converted to object values and passed to the Quaravel connection's analytics sender. Metrics is
 * a separate service that is fetched lazily and initialized the first time it is found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
    public static class ItcMetrics
    {
        /// <summary>
        /// This cache stays null until the service registry returns an instance, so the lookup is
        /// repeated on each access until then.
        /// </summary>
        private static IMetricsService _metrics;

        public static IMetricsService Metrics
        {
            get
            {
                if (_metrics == null)
                {
                    _metrics = Services.GetService<IMetricsService>();
                    if (_metrics != null)
                    {
                        // This runs only on the access that first finds the service, so each
                        // cached instance is initialized once.
                        _metrics.Initialize();
                    }
                }
                return _metrics;
            }
        }

        public static void LogEvent(string pEvent, Dictionary<string, object> pArgs)
        {
            // Every LogEvent overload ends here, passing its dictionary straight to the
            // connection's analytics sender.
            QuaravelManager.Instance.Connection.Analytics.SendGameEvent(pEvent, pArgs);
        }

        public static void LogEvent(string pEvent, StandardParams pParams)
        {
            LogEvent(pEvent, new Dictionary<string, string>(), pParams);
        }

        /// <summary>
        /// The standard parameters go first, so a key in pArgs overrides one of the same name.
        /// </summary>
        public static void LogEvent(string pEvent, Dictionary<string, string> pArgs, StandardParams pParams)
        {
            // Values are copied into an object-valued dictionary because the sending overload
            // takes Dictionary<string, object>.
            Dictionary<string, object> args = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> pair in GetStandardParameters(pParams).Merge(pArgs))
            {
                args[pair.Key] = pair.Value;
            }
            LogEvent(pEvent, args);
        }

        public static void LogHack(string pHackedVariableName)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["variableName"] = pHackedVariableName;

            LogEvent("hacker", args);
        }

        public static void LogAdImpression(string pType)
        {
        }

        /// <summary>
        /// These are bit flags, so callers can combine parameters with |. GetStandardParameters
        /// tests the bits one at a time.
        /// </summary>
        [Flags]
        public enum StandardParams
        {
            None = 0x0,
            HighestFloorEver = 0x1,
            BestScoreEver = 0x2,
            LongestComboEver = 0x4,
            Location = 0x8,
            GamesPlayed = 0x10,
            NumberOfAdsSeenEver = 0x20,
            IsEveryplayEnabled = 0x40, // 64
            IsConnectedToFacebook = 0x80, //128
            IsTablet = 0x100, // 256
            Rank = 0x200, // 512
            NumberOfContinuesEver = 0x400, // 1024
            HasAds = 0x800, // 2048
            Internet = 0x1000, // 4096
            /// <summary>
            /// All sets every non-sign bit, so it selects every flag listed here.
            /// </summary>
            All = 0x7fffffff,
            /// <summary>
            /// Default is 0x1 | 0x10, which is HighestFloorEver plus GamesPlayed.
            /// </summary>
            Default = 0x11
        }

        /// <summary>
        /// Adds one string value for each selected parameter it handles. Counts are bucketed by the
        /// segment methods, so events group by range rather than by exact value. For example,
        /// HighestFloorEver with a best floor of 130 adds highest_floor_ever = "100".
        /// </summary>
        private static Dictionary<string, string> GetStandardParameters(StandardParams pParams)
        {
            // The profile is read once, so every stat below comes from the profile that is active
            // at call time.
            PlayerProfile activeProfile = PlayerProfileRegistry.Instance.ActiveProfile;
            Dictionary<string, string> strs = new Dictionary<string, string>();
            if ((pParams & ItcMetrics.StandardParams.HighestFloorEver) != ItcMetrics.StandardParams.None)
            {
                strs.Add("highest_floor_ever", FloorSegment(activeProfile.Stats.HighestFloor.Value).ToString());
            }
            if ((pParams & ItcMetrics.StandardParams.BestScoreEver) != ItcMetrics.StandardParams.None)
            {
                strs.Add("best_score_ever", ScoreSegment(activeProfile.Stats.HighestScore.Value).ToString());
            }
            if ((pParams & ItcMetrics.StandardParams.LongestComboEver) != ItcMetrics.StandardParams.None)
            {
                strs.Add("longest_combo_ever", ComboSegment(activeProfile.Stats.HighestCombo.Value).ToString());
            }
            if ((pParams & ItcMetrics.StandardParams.Location) != ItcMetrics.StandardParams.None)
            {
                strs.Add("location", global::MenuManager.Instance.ActiveMenuId);
            }
            if ((pParams & ItcMetrics.StandardParams.GamesPlayed) != ItcMetrics.StandardParams.None)
            {
                strs.Add("games_played", SpecialSegment(activeProfile.Stats.SessionsStarted).ToString());
            }
            if ((pParams & ItcMetrics.StandardParams.IsEveryplayEnabled) != ItcMetrics.StandardParams.None)
            {
                // The value is Yes only when the live setting and the profile's replay-recording
                // option are both on.
                strs.Add("is_everyplay_enabled", (LiveSettings.Instance.IsEveryplayEnabled && PlayerProfileRegistry.Instance.ActiveProfile.IsReplayRecordingEnabled) ? "Yes" : "No");
            }
            if ((pParams & ItcMetrics.StandardParams.IsTablet) != ItcMetrics.StandardParams.None)
            {
                strs.Add("is_tablet", DeviceInfo.IsDeviceTablet ? "Yes" : "No");
            }
            if ((pParams & ItcMetrics.StandardParams.Rank) != ItcMetrics.StandardParams.None)
            {
                strs.Add("rank", activeProfile.Rank.ToString());
            }
            if ((pParams & ItcMetrics.StandardParams.NumberOfContinuesEver) != ItcMetrics.StandardParams.None)
            {
                strs.Add("number_of_continues", activeProfile.LifetimeRescuesTaken.ToString());
            }
            if ((pParams & ItcMetrics.StandardParams.HasAds) != ItcMetrics.StandardParams.None)
            {
                // The value is always Yes whenever this flag is passed; no state is checked.
                strs.Add("has_ads", "Yes");
            }
            if ((pParams & ItcMetrics.StandardParams.NumberOfAdsSeenEver) != ItcMetrics.StandardParams.None)
            {
                strs.Add("number_of_ads_seen_ever", activeProfile.LifetimeAdImpressions.ToString());
            }
            if ((pParams & ItcMetrics.StandardParams.Internet) != ItcMetrics.StandardParams.None)
            {
                // The default is None, so any reachability other than local network or carrier
                // data reports None.
                string str = "None";
                if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    str = "Wifi";
                }
                else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    str = "Carrier";
                }
                // This key is Internet with a capital I, unlike the lowercase keys above.
                strs.Add("Internet", str);
            }
            return strs;
        }

        /// <summary>
        /// The integer division runs before the float cast, so Mathf.RoundToInt receives a whole
        /// number and the result rounds down to the bucket. For example, 99 gives 75, 130 gives 100
        /// and 250 gives 200. Negative input truncates toward zero, so -30 gives -25.
        /// </summary>
        public static int FloorSegment(int num)
        {
            if (num <= 100)
            {
                return Mathf.RoundToInt((float)(num / 25)) * 25;
            }
            if (num <= 200)
            {
                return Mathf.RoundToInt((float)(num / 50)) * 50;
            }
            return Mathf.RoundToInt((float)(num / 100)) * 100;
        }

        /// <summary>
        /// Rounds down as well. Example: 999 gives 750, 2400 gives 2000, 4900 gives 4000, and 9000
        /// gives 5000.
        /// </summary>
        public static int ScoreSegment(int num)
        {
            if (num <= 1000)
            {
                return Mathf.RoundToInt((float)(num / 250)) * 250;
            }
            if (num <= 2500)
            {
                return Mathf.RoundToInt((float)(num / 500)) * 500;
            }
            if (num <= 5000)
            {
                return Mathf.RoundToInt((float)(num / 1000)) * 1000;
            }
            return Mathf.RoundToInt((float)(num / 5000)) * 5000;
        }

        /// <summary>
        /// Uses buckets of 5 up to 10, 25 up to 100, 100 up to 1000 and 250 above, each rounded
        /// down. For example, 7 gives 5, 60 gives 50, 999 gives 900 and 1300 gives 1250.
        /// </summary>
        public static int ComboSegment(int num)
        {
            if (num <= 10)
            {
                return Mathf.RoundToInt((float)(num / 5)) * 5;
            }
            if (num <= 100)
            {
                return Mathf.RoundToInt((float)(num / 25)) * 25;
            }
            if (num <= 1000)
            {
                return Mathf.RoundToInt((float)(num / 100)) * 100;
            }
            return Mathf.RoundToInt((float)(num / 250)) * 250;
        }

        /// <summary>
        /// Values up to 5 pass through exactly. Larger values drop to multiples of 10, 50, 100 or
        /// 500: 37 gives 30, 240 gives 200 and 1700 gives 1500.
        /// </summary>
        public static int SpecialSegment(int num)
        {
            if (num <= 5)
            {
                return num;
            }
            if (num <= 50)
            {
                return Mathf.RoundToInt((float)(num / 10)) * 10;
            }
            if (num <= 250)
            {
                return Mathf.RoundToInt((float)(num / 50)) * 50;
            }
            if (num <= 1000)
            {
                return Mathf.RoundToInt((float)(num / 100)) * 100;
            }
            return Mathf.RoundToInt((float)(num / 500)) * 500;
        }

        /// <summary>
        /// This is the general form with a single bucket size. Values at or below startingFrom are
        /// returned unchanged and others round down, so Segment(5, 10, 37) is 30. A segmentsize of
        /// 0 throws DivideByZeroException once num exceeds startingFrom.
        /// </summary>
        public static int Segment(int startingFrom, int segmentsize, int num)
        {
            if (num <= startingFrom)
            {
                return num;
            }
            return Mathf.RoundToInt((float)(num / segmentsize)) * segmentsize;
        }
    }
}
