/*
 * Keeps a player's lifetime statistics: bests, running totals, jump streaks, and per-index
 * counters for speedups and combo qualities. Register methods update these, and getters derive
 * averages, returning 0 where nothing was recorded. Serialize round-trips everything through
 * SimpleJSerializer; the SecureInt fields pass through plain ints during that call. The static
 * PlayedToday and PlayedThisWeek read a last-played day, month and year from a persistent store
 * that this class names but does not write.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EVDAFEN;
using Quaravel;


namespace EVDAFEN
{
	public class PlayerStats
	{
		/// <summary>
		/// Name of the persistent store instance holding the "day", "month" and "year" ints that
		/// PlayedToday and PlayedThisWeek read.
		/// </summary>
		public static readonly string LastPlayedPersistantStorageKey = "SamIsKewl";
		
		public TimeSpan	TimeSpentPlaying = TimeSpan.Zero;
		/// <summary>
		/// SecureInt values are written as 0 by Serialize whenever IsConsistent is false.
		/// </summary>
		public SecureInt	HighestFloor = 0;
		public SecureInt	HighestScore = 0;
		public SecureInt	HighestCombo = 0;
		
#region Daily Challenges
		public int							SessionsStarted = 0;
		public int							SessionsCompleted = 0;
		public int							SessionsQuit = 0;
		public int							MostCombos = 0;
		public SecureInt					AccumulatedScore = 0;
		public SecureInt					AccumulatedFloors = 0;
		public int							AccumulatedCombos = 0;
		public int							HighestLostCombo = 0;
		public int							HighestFloorWithoutCombos = 0;
		public int							TimesJumped = 0;
		public int							HighestFall = 0;
		public int							LongestJumpStreakSingle;
		public int							LongestJumpStreakDouble;
		public int							LongestJumpStreakTriple;
		public int							LongestJumpStreakQuadruple;
		public int							LongestJumpStreakQuintuple;
		public int							AccumulatedDailyRewards;
#endregion
		
		public float AverageComboLength = 0f;
		/// <summary>
		/// Keyed by combo quality and by speedup index; a key that was never registered reads as 0
		/// in every getter.
		/// </summary>
		private Dictionary<int,int> _comboQualityCounters = new Dictionary<int, int>();
		private Dictionary<int,int> _speedupFloorRecords = new Dictionary<int, int>();
		private Dictionary<int,int> _speedupFloorAccum = new Dictionary<int, int>();
		private Dictionary<int,int> _speedupCount = new Dictionary<int, int>();

		public static bool PlayedToday
		{
			get
			{
				int m = PersistentStore.GetInstance(LastPlayedPersistantStorageKey).GetInt("month");
				// Months run 1 to 12, so 0 means no play date was ever stored.
				if (m == 0) return false;
				int y = PersistentStore.GetInstance(LastPlayedPersistantStorageKey).GetInt("year");
				int d = PersistentStore.GetInstance(LastPlayedPersistantStorageKey).GetInt("day");
				DateTime n = DateTime.UtcNow;
				// Matches on UTC day, month and year.
				return n.Day == d && n.Month == m && n.Year == y;
			}
		}
		public static bool PlayedThisWeek
		{
			get
			{
				int m = PersistentStore.GetInstance(LastPlayedPersistantStorageKey).GetInt("month");
				if (m == 0) return false;
				int y = PersistentStore.GetInstance(LastPlayedPersistantStorageKey).GetInt("year");
				int d = PersistentStore.GetInstance(LastPlayedPersistantStorageKey).GetInt("day");

				DateTime last = new DateTime(y,m,d);
				DateTime now = DateTime.UtcNow.Date;
				// Moves now back to midnight at the start of the week, since DayOfWeek.Sunday is 0:
				// Wednesday becomes Sunday 00:00, so a play on that Sunday counts.
				now -= new TimeSpan((int)now.DayOfWeek,0,0,0);

				// Compares the last play against Sunday 00:00 of the current week. If now is
				// Wednesday the 10th, the start is Sunday the 7th; a last play on the 7th gives 0
				// hours (true), and one on Saturday the 6th gives -24 (false).
				return (last-now).TotalHours>=0;
			}
		}
		
		public float AverageScorePerSession
		{
			get
			{
				// The SessionsStarted < 1 guard returns 0 instead of dividing by zero; e.g. 450
				// accumulated score over 3 sessions gives 150.
				return SessionsStarted<1?0:AccumulatedScore.Value/(float)SessionsStarted;
			}
		}
		public float AverageFloorsPerSession
		{
			get
			{
				return SessionsStarted<1?0:AccumulatedFloors.Value/(float)SessionsStarted;
			}
		}
		public float AverageCombosPerSession
		{
			get
			{
				return SessionsStarted<1?0:AccumulatedCombos/(float)SessionsStarted;
			}
		}
		
		public void RegisterSpeedupRecord(int pSpeedupIndex,int pFloor)
		{
			// The record keeps the highest floor seen, while accum and count feed the average. For
			// example, floors 12 then 8 leave record 12, accum 20, count 2 and average 10.
			_speedupFloorRecords[pSpeedupIndex] = Mathf.Max(GetSpeedupRecord(pSpeedupIndex),pFloor);
			if (_speedupCount.ContainsKey(pSpeedupIndex))
			{
				_speedupFloorAccum[pSpeedupIndex] += pFloor;
				_speedupCount[pSpeedupIndex]++;
			}
			else
			{
				_speedupFloorAccum[pSpeedupIndex] = pFloor;
				_speedupCount[pSpeedupIndex] = 1;
			}
		}
		public float GetSpeedupAverage(int pSpeedupIndex)
		{
			int accum;
			// TryGetValue leaves 0 in its out value on a miss, so an index never registered has an
			// average of 0.
			_speedupFloorAccum.TryGetValue(pSpeedupIndex, out accum);
			int count;
			_speedupCount.TryGetValue(pSpeedupIndex, out count);
			if (count>0) return accum/(float)count;
			else return 0;
		}
		public int GetSpeedupRecord(int pSpeedupIndex)
		{
			int result = 0;
			_speedupFloorRecords.TryGetValue(pSpeedupIndex, out result);
			return result;
		}

		public void RegisterComboWithQuality(int pQuality)
		{
			if (_comboQualityCounters.ContainsKey(pQuality)) _comboQualityCounters[pQuality]++;
			else _comboQualityCounters[pQuality] = 1;
		}
		public int GetComboCountOfQuality(int pQuality)
		{
			int res = 0;
			_comboQualityCounters.TryGetValue(pQuality, out res);
			return res;
		}

		/// <summary>
		/// Only intervals 1 to 5 are stored; any other value, including 0 or negatives, is ignored,
		/// and each streak field keeps its maximum.
		/// </summary>
		public void RegisterJumpStreak(int pFloorInterval, int pStreak)
		{
			switch (pFloorInterval)
			{
			case 1: LongestJumpStreakSingle = Mathf.Max(LongestJumpStreakSingle,pStreak); break;
			case 2: LongestJumpStreakDouble = Mathf.Max(LongestJumpStreakDouble,pStreak); break;
			case 3: LongestJumpStreakTriple = Mathf.Max(LongestJumpStreakTriple,pStreak); break;
			case 4: LongestJumpStreakQuadruple = Mathf.Max(LongestJumpStreakQuadruple,pStreak); break;
			case 5: LongestJumpStreakQuintuple = Mathf.Max(LongestJumpStreakQuintuple,pStreak); break;
			// longer than 5 floors doesn't make sense
			}
		}

		public void Serialize(SimpleJSerializer pSerializer)
		{
			// The SecureInt fields go through plain int locals, and any value failing IsConsistent
			// becomes 0.
			int ihs = HighestScore.IsConsistent?HighestScore.Value:0;
			int ihf = HighestFloor.IsConsistent?HighestFloor.Value:0;
			int ihc = HighestCombo.IsConsistent?HighestCombo.Value:0;
			int ias = AccumulatedScore.IsConsistent?AccumulatedScore.Value:0;
			int iaf = AccumulatedFloors.IsConsistent?AccumulatedFloors.Value:0;
			pSerializer
				.Serialize("timePlayed", ref TimeSpentPlaying)
				.Serialize("sessionsStarted", ref SessionsStarted)
				.Serialize("sessionsCompleted", ref SessionsCompleted)
				.Serialize("sessionsQuit", ref SessionsQuit)
				.Serialize("highestScore", ref ihs)
				.Serialize("highestFloors", ref ihf)
				.Serialize("highestCombos", ref ihc)
				.Serialize("accumScore", ref ias)
				.Serialize("accumFloors", ref iaf)
				.Serialize("accumCombos", ref AccumulatedCombos)
				.Serialize("lostCombo", ref HighestLostCombo)
				.Serialize("highestFloorNoCombo", ref HighestFloorWithoutCombos)
				.Serialize("avgComboLength", ref AverageComboLength)
				.Serialize("timesJumped", ref TimesJumped)
				.Serialize("highestFall", ref HighestFall)
				.Serialize("streak1", ref LongestJumpStreakSingle)
				.Serialize("streak2", ref LongestJumpStreakDouble)
				.Serialize("streak3", ref LongestJumpStreakTriple)
				.Serialize("streak4", ref LongestJumpStreakQuadruple)
				.Serialize("streak5", ref LongestJumpStreakQuintuple)
				.Serialize("speedupFloorRecords", ref _speedupFloorRecords)
				.Serialize("speedupFloorAccum", ref _speedupFloorAccum)
				.Serialize("speedupCount", ref _speedupCount)
				.Serialize("comboQuality", ref _comboQualityCounters)
				.Serialize("accumDailyRewards", ref AccumulatedDailyRewards);
			// Written back after the call, so loading takes the JSON values. Saving keeps the same
			// values, except that an inconsistent value is also reset to 0 in memory.
			HighestScore = ihs;
			HighestFloor = ihf;
			HighestCombo = ihc;
			AccumulatedScore = ias;
			AccumulatedFloors = iaf;
		}
	}
}
