namespace EVDAFEN
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public abstract class LeaderboardManager
	{
		/// <summary>
		/// Static, so a handler attached here hears OnInitialized from whichever instance raises
		/// it.
		/// </summary>
		public static event System.Action<bool> Initialized;


		private static LeaderboardManager _instance = null;

		public static LeaderboardManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// _instance is private and assigned only here, so the instance is always a
					// LocalLeaderboardManager.
					_instance = new LocalLeaderboardManager();
				}
				return _instance;
			}
		}


		#region Options for leaderboards

		public enum SortDirection
		{
			HigherIsBetter,
			LowerIsBetter
		}


		/// <summary>
		/// A default value has MaxEntries 0 and SortDirection HigherIsBetter, the enum's first
		/// member.
		/// </summary>
		public struct LeaderboardOptions
		{
			public SortDirection SortDirection;
			public int MaxEntries;
		}


		/// <summary>
		/// A new entry starts with a null Name and a Score of 0 until its fields are set.
		/// </summary>
		public class LeaderboardEntry
		{
			public string Name;
			public int Score;


			public LeaderboardEntry()
			{
			}
		}
		#endregion


		/// <summary>
		/// Initialize the leaderboard interface
		/// </summary>
		public abstract void Initialize();


		/// <summary>
		/// True if it is possible to fetch scores from the leaderboard.
		/// Could be, for example, false if no network is available to open the dialog.
		/// </summary>
		public abstract bool CanFetchScores { get; }


		/// <summary>
		/// True if it is possible to show an external dialog window with the contents of the leaderboard.
		/// Could be, for example, false on a platform that doesn't provide external leaderboard UI.
		/// </summary>
		public abstract bool CanShowExternalDialog { get; }


		/// <summary>
		/// Set up a leaderboard
		/// </summary>
		/// <param name="pId">Unique ID of the leaderboard</param>
		/// <param name="pOptions">Leaderboard options</param>
		public abstract void SetupLeaderboard(string pId, LeaderboardOptions pOptions);


		/// <summary>
		/// Show an external dialog window with the best leaderboard, if one exists
		/// </summary>
		public abstract void ShowExternalDialog();


		/// <summary>
		/// Show the contents of the leaderboard in an external window
		/// </summary>
		public abstract void ShowExternalDialog(string pLeaderboardId);


		/// <summary>
		/// Submit a score to the specified leaderboard.
		/// If the leaderboard does not exist, the behavior is undefined.
		/// </summary>
		/// <param name="pLeaderboardId">Leaderboard ID</param>
		/// <param name="pName">Name of the player submitting his score</param>
		/// <param name="pScore">Score to submit</param>
		public abstract void SubmitScore(string pLeaderboardId, string pName, int pScore);


		/// <summary>
		/// Fetch the top entries in the leaderboard.
		/// </summary>
		/// <param name="pLeaderboardId">Leaderboard ID</param>
		/// <returns>An enumeration of the top ten leaderboard entries, best entry first</returns>
		public abstract IEnumerable<LeaderboardEntry> GetTopEntries(string pLeaderboardId);


		/// <summary>
		/// Protected constructor to prevent instantiation of derived classes.
		/// </summary>
		protected LeaderboardManager()
		{
		}


		/// <summary>
		/// Fire the Initialized event.
		/// </summary>
		/// <param name="pSuccess">True if leaderboard was successfully initialized</param>
		protected void OnInitialized(bool pSuccess)
		{
			// Raises the static event, so handlers attached before any instance exists still
			// receive it.
			if (Initialized != null)
			{
				Initialized(pSuccess);
			}
		}
	}
}
