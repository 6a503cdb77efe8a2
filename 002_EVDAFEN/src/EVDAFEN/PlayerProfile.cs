/*
 * Holds one player's settings, lifetime counters and a PlayerStats object, and derives a rank from
 * a fixed, ordered table of thresholds. Rank walks the table from the start and stops at the first
 * entry the stats fail, so rank N means entries 0 to N-1 are all met; IsMaxRank and
 * NextRankRequirements both recompute Rank on each read. The constructor calls Reset for defaults,
 * and Serialize both loads and saves the profile through one SimpleJSerializer, with the stats in
 * a "stats" child.
 */
namespace EVDAFEN
{
    public class PlayerProfile
    {
        public string Name = null;
		public bool IsReplayRecordingEnabled;
        public int LifetimeRescuesTaken = 0;
        public int LifetimeAdImpressions = 0;
		public int PreferredControlMethod;
		
        public static class ControlMethod
        {
            public const int Normal = 0;
            public const int Swapped = 1;
            public const int Tilt = 2;
        }
        
        public bool	IsFirstTimePlaying { get { return Stats.SessionsStarted == 0; } }
	
        /// <summary>
        /// Entries must stay in rising order, since Rank stops at the first failure; unset fields
        /// stay 0, so entry 0 only asks for 50 floors and the first six entries put no limit on
        /// floors without combos.
        /// </summary>
        private static readonly RankRequirements[] AllRankRequirements =
        {
            new RankRequirements {
                Floors = 50
            },
            new RankRequirements {
                Floors = 100,
                Combos = 7,
				ClockChallenge = 55
            },
            new RankRequirements {
                Floors = 150,
                Combos = 15,
				ClockChallenge = 65
            },
            new RankRequirements {
                Floors = 200,
                Combos = 25,
				ClockChallenge = 75
            },
            new RankRequirements {
                Floors = 300,
                Combos = 35,
				ClockChallenge = 85
            },
            new RankRequirements {
                Floors = 400,
                Combos = 70,
				ClockChallenge = 95
            },
			new RankRequirements {
	            Floors = 500,
                Combos = 120,
				ClockChallenge = 105,
				NoComboFloors = 400
            },
			new RankRequirements {
	            Floors = 600,
                Combos = 200,
				ClockChallenge = 115,
				NoComboFloors = 500
            },
			new RankRequirements {
	            Floors = 750,
                Combos = 300,
				ClockChallenge = 125,
				NoComboFloors = 600
            },
			new RankRequirements {
	            Floors = 1000,
                Combos = 400,
				ClockChallenge = 135,
				NoComboFloors = 700
            },
			new RankRequirements {
	            Floors = 1500,
                Combos = 650,
				ClockChallenge = 145,
				NoComboFloors = 1200
            }
        };

        public int Rank
        {
            get
            {
                // Example: best floor 120, best combo 10, speedup record 60 and no-combo floors 0
                // meet entry 0 and entry 1, then fail entry 2 on 150 floors, so Rank is 2.
                for (int i = 0; i < AllRankRequirements.Length; i++)
                {
                    var rank = AllRankRequirements[i];
                    if (Stats.HighestFloor < rank.Floors ||
                        Stats.HighestCombo < rank.Combos ||
                        Stats.GetSpeedupRecord(1) < rank.ClockChallenge||
						Stats.HighestFloorWithoutCombos < rank.NoComboFloors)
                    {
                        return i;
                    }
                }

                // Reached only when every entry is met, giving 11, one past the last index.
                return AllRankRequirements.Length;
            }
        }

        public bool IsMaxRank
        {
            // Rank never exceeds the table length, so this is true only when the loop in Rank
            // passed all entries.
            get { return Rank >= AllRankRequirements.Length; }
        }

        public RankRequirements NextRankRequirements
        {
            get
            {
                int rank = Rank;
                if (rank < AllRankRequirements.Length)
                {
                    return AllRankRequirements[rank];
                }
                else
                {
                    // At max rank this returns all-zero requirements instead of indexing past the
                    // table.
                    return new RankRequirements();
                }
            }
        }

        public PlayerStats Stats = new PlayerStats();

        public struct RankRequirements
        {
            public int Floors;
            public int Combos;
			public int ClockChallenge;
			public int NoComboFloors;
        }

		/// <summary>
		/// Reset sets the defaults here, so a new profile never carries a null Stats.
		/// </summary>
		public PlayerProfile()
		{
			Reset();
		}
		
        public void Reset()
        {
            // Replaces the whole stats object, dropping earlier stats; Name is not touched.
            Stats = new PlayerStats();
			IsReplayRecordingEnabled = true;
            LifetimeRescuesTaken = 0;
            LifetimeAdImpressions = 0;

            PreferredControlMethod = ControlMethod.Normal;
        }

        public void Serialize(SimpleJSerializer pSerializer)
        {
            // Fields go by ref, so in load mode the serializer writes JSON values straight into
            // them and in save mode reads them out.
            Stats.Serialize(pSerializer.GetChildSerializer("stats"));

            pSerializer
                .Serialize("controlMethod", ref PreferredControlMethod)
                .Serialize("recordReplays", ref IsReplayRecordingEnabled)
                .Serialize("rescuesTaken", ref LifetimeRescuesTaken)
                .Serialize("adImpressions", ref LifetimeAdImpressions);
        }
    }
}
