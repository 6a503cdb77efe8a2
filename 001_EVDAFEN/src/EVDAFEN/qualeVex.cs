/*
 * Holds the build-wide constants and global services. These include the fixed build settings, a
 * lookup over them by name, the version number, static events for pause, resume and quit, a
 * behaviour created on first use that survives scene loads, and a set of named persistent stores
 * created on first use. SignalApplicationPause and SignalApplicationQuit raise the events to their
 * subscribers. Quitting also drops the cached behaviour reference, so the next Instance access
 * creates a new one.
 */
using System;
using System.Collections.Generic;
using EVDAFEN;
using UnityEngine;

namespace EVDAFEN {
	public static class qualeVex {
		
		/// <summary>
		/// The current target platform
		/// </summary>
		public const BuildProfileId ActiveProfile = BuildProfileId.WebPlayerGeneric;
		
		/// <summary>
		/// The bundle ID of the current build.
		/// </summary>
		public const string BundleId = "com.example.gameclassic";
		
		/// <summary>
		/// The URL to open to open the default application store
		/// </summary>
		public const string AppStoreURL = "";
		
		/// <summary>
		/// Compile-time settings for this build profile. TryGetNamed lets code look them up by a
		/// name held in a string.
		/// </summary>
		public static class BuildVariables {
		
			public const string ServerSettingsURL = "http://game-settings.example/callhome.php";
			public const string ServerSettingsSecret = "SERVER_SETTINGS_SECRET";
			public const string FlurryApiKey = "FLURRY_API_KEY";
			public const string FacebookAppId = "FACEBOOK_APP_ID";
			public const string TwitterKey = "TWITTER_KEY";
			public const string TwitterSecret = "TWITTER_SECRET";
			public const string VungleAppId = "";
			public const string GooglePlayKey = "";
			public const string W3iName = "";
			public const string W3iAppId = "";
			public const string InneractiveAppId = "";
			public const string FacebookSuffix = "";
			
			/// <summary>
			/// Names are compared case-sensitively with ==, and a match succeeds only when T is
			/// string. An unknown name or any other T returns false with default(T); for example,
			/// TryGetNamed&lt;int&gt;("ServerSettingsURL", out x) is false.
			/// </summary>
			public static bool TryGetNamed<T>(string pName, out T pOut) {
	
				if (pName == "ServerSettingsURL" && typeof(T) == typeof(string)) {
					pOut = (T)((object)ServerSettingsURL);
					return true;
				}

				if (pName == "ServerSettingsSecret" && typeof(T) == typeof(string)) {
					pOut = (T)((object)ServerSettingsSecret);
					return true;
				}

				if (pName == "FlurryApiKey" && typeof(T) == typeof(string)) {
					pOut = (T)((object)FlurryApiKey);
					return true;
				}

				if (pName == "FacebookAppId" && typeof(T) == typeof(string)) {
					pOut = (T)((object)FacebookAppId);
					return true;
				}

				if (pName == "TwitterKey" && typeof(T) == typeof(string)) {
					pOut = (T)((object)TwitterKey);
					return true;
				}

				if (pName == "TwitterSecret" && typeof(T) == typeof(string)) {
					pOut = (T)((object)TwitterSecret);
					return true;
				}

				if (pName == "VungleAppId" && typeof(T) == typeof(string)) {
					pOut = (T)((object)string.Empty);
					return true;
				}

				if (pName == "GooglePlayKey" && typeof(T) == typeof(string)) {
					pOut = (T)((object)string.Empty);
					return true;
				}

				if (pName == "W3iName" && typeof(T) == typeof(string)) {
					pOut = (T)((object)string.Empty);
					return true;
				}

				if (pName == "W3iAppId" && typeof(T) == typeof(string)) {
					pOut = (T)((object)string.Empty);
					return true;
				}

				if (pName == "InneractiveAppId" && typeof(T) == typeof(string)) {
					pOut = (T)((object)string.Empty);
					return true;
				}

				if (pName == "FacebookSuffix" && typeof(T) == typeof(string)) {
					pOut = (T)((object)string.Empty);
					return true;
				}

				pOut = default(T);
				return false;
			}
		}
		
		public enum BuildProfileId {
			WebPlayerGeneric,
			iOSDebug
		}

		/// <summary>
		/// Only Minor and Revision are set here; the other parts keep whatever VersionNumber gives
		/// them by default.
		/// </summary>
		public static readonly VersionNumber Version = new VersionNumber { Minor = 2, Revision = 2 };

		/// <summary>
		/// Signals when the application has been paused or unpaused
		/// <c>true</c> if the app was paused, <c>false</c> if the application was unpaused
		/// </summary>
		public static event Action<bool> ApplicationPausedOrResumed;
		
		/// <summary>
		/// Signals when the application has been paused
		/// </summary>
		public static event Action ApplicationPaused;
		
		/// <summary>
		/// Signals when the application has been unpaused
		/// </summary>
		public static event Action ApplicationResumed;
		
		/// <summary>
		/// Signals when the application will be quit
		/// </summary>
		public static event Action ApplicationQuit;

		/// <summary>
		/// Raises the combined event first, then exactly one of ApplicationPaused or
		/// ApplicationResumed. Each event is null-checked because an event with no subscribers is
		/// null.
		/// </summary>
		public static void SignalApplicationPause(bool pPaused) {
		
			if (ApplicationPausedOrResumed != null) {
				ApplicationPausedOrResumed(pPaused);
			}
			
			if (pPaused && ApplicationPaused != null) {
				ApplicationPaused();
			}
			if (!pPaused && ApplicationResumed != null) {
				ApplicationResumed();
			}
		}

		/// <summary>
		/// Subscribers run before the reference is cleared, so they can still reach Instance
		/// without creating a new object. Any access after this builds a fresh GameObject.
		/// </summary>
		public static void SignalApplicationQuit() {
			
			if (ApplicationQuit != null) {
				ApplicationQuit();
			}
			_instance = null;
		}

		private static qualeVexBehavior _instance = null;
		
		/// <summary>
		/// The global instance used to control the qualeVex services
		/// </summary>
		public static qualeVexBehavior Instance {
			get {
				// ReferenceEquals bypasses Unity's overloaded == for UnityEngine.Object. As a
				// result, a behaviour whose GameObject was destroyed still counts as present and
				// is not recreated, and only a true null reference triggers creation.
				if (ReferenceEquals(_instance, null)) {
					GameObject go = new GameObject("qualeVex");
					// DontDestroyOnLoad keeps the object alive across scene changes, so the cached
					// reference stays valid.
					UnityEngine.Object.DontDestroyOnLoad(go);
					_instance = go.AddComponent<qualeVexBehavior>();
					Debug.Log(string.Format("qualeVex {0} initialized", Version.ToString()));
				}
				return _instance;
			}
		}
		
		/// <summary>
		/// Each store is created together with the collection, with its own name and a flag passed
		/// to PersistentStorage.
		/// </summary>
		public class StorageCollection {
			public PersistentStorage platform = new PersistentStorage("qualeVexPlatform", false);
			public PersistentStorage settings = new PersistentStorage("qualeVexSettings", true);
			public PersistentStorage statistics = new PersistentStorage("qualeVexStatistics", true);
			public PersistentStorage achievements = new PersistentStorage("qualeVexAchievements", true);
			public PersistentStorage leaderboards = new PersistentStorage("qualeVexLeaderboards", true);
			public PersistentStorage persistent = new PersistentStorage("qualeVexPersistent", true);
			public PersistentStorage temporary = new PersistentStorage("qualeVexTemporary", false);
			public PersistentStorage purchases = new PersistentStorage("qualeVexPurchases", true);
			
			public StorageCollection() { }
				
			/// <summary>
			/// Builds a new map on each call that points at the same store objects, so work done
			/// through the map affects the fields' stores.
			/// </summary>
			public Dictionary<string, PersistentStorage> GetAll() {
				Dictionary<string, PersistentStorage> d = new Dictionary<string, PersistentStorage>();
				d.Add("platform", platform);
				d.Add("settings", settings);
				d.Add("statistics", statistics);
				d.Add("achievements", achievements);
				d.Add("leaderboards", leaderboards);
				d.Add("persistent", persistent);
				d.Add("temporary", temporary);
				d.Add("purchases", purchases);
				return d;
			}
		}
		
		private static StorageCollection _storage;
		/// <summary>
		/// Created on first access and kept for the rest of the process. Unlike Instance, it is not
		/// reset by SignalApplicationQuit.
		/// </summary>
		public static StorageCollection Storage { 
			get {
				if (_storage == null) {
					_storage = new StorageCollection();
				}
				return _storage;
			}
		}
	}
}
