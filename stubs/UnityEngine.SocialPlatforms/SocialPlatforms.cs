// Stand-in for the Unity engine's social API (UnityEngine.SocialPlatforms): the interfaces the project calls, and
// Local, a platform that is never signed in: Authenticate answers false, loads and reports fail.
using System;
using UnityEngine;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Mirrors Unity's social interfaces with fewer members (UserState here has only Online and
	/// Offline), while Local and its nested user, achievement and leaderboard route every request
	/// to Fail or a null callback.
	/// </summary>
	public enum UserState
	{
		Online,
		Offline
	}

	public struct Range
	{
		public int from;
		public int count;

		public Range(int fromValue, int valueCount)
		{
			from = fromValue;
			count = valueCount;
		}
	}

	public interface IUserProfile
	{
		string userName { get; }
		Texture2D image { get; }
		UserState state { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}

	public interface IScore
	{
		string userID { get; }
		long value { get; }
		string formattedValue { get; }
		int rank { get; }
	}

	public interface ILeaderboard
	{
		string id { get; set; }
		Range range { get; set; }
		IScore[] scores { get; }
		IScore localUserScore { get; }
		uint maxRange { get; }
		void LoadScores(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		void ReportProgress(Action<bool> callback);
	}

	public interface IAchievementDescription
	{
		string id { get; }
		string title { get; }
		Texture2D image { get; }
		string achievedDescription { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void Authenticate(ILocalUser user, Action<bool> callback);
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		ILeaderboard CreateLeaderboard();
		void LoadScores(ILeaderboard board, Action<bool> callback);
		void ShowLeaderboardUI();
	}

	/// <summary>
	/// The default platform. Nobody is ever signed in, so every request fails: false, or null for lists.
	/// </summary>
	public class Local : ISocialPlatform
	{
		private LocalUser _localUser;

		public ILocalUser localUser
		{
			get { return _localUser ?? (_localUser = new LocalUser(this)); }
		}

		/// <summary>
		/// Always fails in this stub, unlike Unity's Local, which marks the local user signed in
		/// and calls back with true.
		/// </summary>
		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			Fail(GetType().Name + ": sign-in failed", callback);
		}

		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
		{
			Debug.Log(GetType().Name + ": not signed in, no users");
			if (callback != null)
			{
				callback(null);
			}
		}

		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
		{
			Debug.Log(GetType().Name + ": not signed in, no achievement descriptions");
			if (callback != null)
			{
				callback(null);
			}
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			Debug.Log(GetType().Name + ": not signed in, no achievements");
			if (callback != null)
			{
				callback(null);
			}
		}

		public IAchievement CreateAchievement()
		{
			return new Achievement(this);
		}

		/// <summary>
		/// Unity's Local keeps the score and answers true once the user is signed in; this stub
		/// keeps nothing and always answers false.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Fail(GetType().Name + ": not signed in, score " + score + " for " + board + " not reported", callback);
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new Leaderboard(this);
		}

		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			Fail(GetType().Name + ": not signed in, no scores for " + board.id, callback);
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log(GetType().Name + ": not signed in, no leaderboard UI");
		}

		private static void Fail(string pMessage, Action<bool> pCallback)
		{
			Debug.Log(pMessage);
			if (pCallback != null)
			{
				pCallback(false);
			}
		}

		private class LocalUser : ILocalUser
		{
			private Local _platform;
			private Texture2D _image;

			public LocalUser(Local pPlatform)
			{
				_platform = pPlatform;
			}

			public string userName { get { return string.Empty; } }
			public Texture2D image { get { return _image ?? (_image = new Texture2D(32, 32)); } }
			public UserState state { get { return UserState.Offline; } }
			public bool authenticated { get { return false; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }

			public void Authenticate(Action<bool> callback)
			{
				_platform.Authenticate(this, callback);
			}

			public void LoadFriends(Action<bool> callback)
			{
				Fail(_platform.GetType().Name + ": not signed in, no friends", callback);
			}
		}

		private class Achievement : IAchievement
		{
			private Local _platform;

			public Achievement(Local pPlatform)
			{
				_platform = pPlatform;
			}

			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return false; } }

			public void ReportProgress(Action<bool> callback)
			{
				Fail(_platform.GetType().Name + ": not signed in, progress of " + id + " not reported", callback);
			}
		}

		private class Leaderboard : ILeaderboard
		{
			private Local _platform;

			public Leaderboard(Local pPlatform)
			{
				_platform = pPlatform;
			}

			public string id { get; set; }
			public Range range { get; set; }
			public IScore[] scores { get { return new IScore[0]; } }
			public IScore localUserScore { get { return null; } }
			public uint maxRange { get { return 0; } }

			public void LoadScores(Action<bool> callback)
			{
				_platform.LoadScores(this, callback);
			}
		}
	}
}
