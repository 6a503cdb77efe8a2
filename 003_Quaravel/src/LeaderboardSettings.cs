/*
 * Reads the sort order for each board from a JSON text asset in Unity Resources, mapping each
 * top-level field name to a LeaderboardSettings built from that field's value.
 */
using System;
using System.Collections.Generic;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
    /// <summary>
    /// A sparse structure of local meta data for configured leaderboards
    /// </summary>
    public class LeaderboardSettings
    {
        public LeaderboardSettings() { }

        public LeaderboardSettings(JValue json)
        {
            // The "sort" string is matched case-insensitively against the comparator enum names;
            // Enum.Parse throws on a name it does not know.
            this.SortOrder = (LeaderboardComparatorType)Enum.Parse(typeof(LeaderboardComparatorType), json["sort"].StringValue, true);
        }

        public LeaderboardComparatorType SortOrder { get; set; }

        public static Dictionary<string, LeaderboardSettings> LoadFromResource(string resourcePath)
        {
            var metaJson = Resources.Load<TextAsset>(resourcePath);
            // A missing asset and a document that is not an object both return null, which
            // GetLeaderboard treats as having no settings.
            if (metaJson == null)
            {
                return null;
            }

            var json = JValue.Parse(metaJson.text);
            if (json == null || !json.IsObject)
            {
                Debug.LogError("Could not parse json object from " + resourcePath);
                return null;
            }

            var lookup = new Dictionary<string, LeaderboardSettings>();
            foreach (var kvp in json.Fields)
            {
                var leaderboardMeta = new LeaderboardSettings(kvp.Value);
                lookup.Add(kvp.Key, leaderboardMeta);
            }
            return lookup;
        }
    }
}
