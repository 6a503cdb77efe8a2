/*
 * Collects board id and score pairs for a single submission and serializes them to a JSON array.
 */
using System.Collections.Generic;
using Quaravel.JSON;

namespace Quaravel
{
    /// <summary>
    /// A class to bundle a group of scores to be submitted together
    /// </summary>
    public class ScoreBundle
    {
        private List<Entry> _entries = new List<Entry>();

        internal List<Entry> Entries { get { return _entries; } }

        public ScoreBundle()
        {
        }

        public void Add(string leaderboardId, int score, int secondaryScore)
        {
            _entries.Add(new Entry { LeaderboardId = leaderboardId, Score = score, SecondaryScore = secondaryScore });
        }

        public struct Entry
        {
            public string LeaderboardId;
            public int Score;
            public int SecondaryScore;
        }

        public JValue ToJson()
        {
            // Each entry becomes an object with "levelPath" set to the board id and a nested
            // "score" holding "primary" and "secondary"; entries keep insertion order and
            // duplicates are not merged.
            var array = JValue.CreateArray();
            foreach (var entry in _entries)
            {
                array.Add(new JValue()
                {
                    { "levelPath", entry.LeaderboardId },
                    { "score", new JValue()
                        {
                            { "primary", entry.Score },
                            { "secondary", entry.SecondaryScore },
                        }
                    },
                });
            }
            return array;
        }
    }
}
