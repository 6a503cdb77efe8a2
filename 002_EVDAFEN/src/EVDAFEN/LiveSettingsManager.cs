/*
 * Owns the single LiveSettings object and its persisted JSON copy. The static constructor creates
 * Instance eagerly. Preload resets settings to defaults, then reads stored JSON through Serialize,
 * which works in both directions depending on the serializer mode. Because IsLiveSettingsEnabled
 * returns false, Preload then deletes the stored copy and resets to defaults again before calling
 * back synchronously. For the same reason LatestLiveVersion returns the default VersionNumber, and
 * LoadFromInternet and SaveToStorage return early. Other classes see the values through
 * LiveSettings.Instance, which returns Settings.
 */
using System;
using System.Collections;
using UnityEngine;
using JValue = EVDAFEN.JSON.JValue;
using EVDAFEN;
using Quaravel;



namespace EVDAFEN
{
	public class LiveSettingsManager
	{
		private const string		STORE_ID = "LiveSettings";
		private LiveSettings		_settings = new LiveSettings();
		
		private int							_lastUpdatedTimestamp;
		private int							_daysBetweenUpdates;
		private string						_lastInstalledVersionString;
		private VersionNumber				_latestLiveVersion;
		private Action						_loadedCallback;
		public Action 						SettingsUpdated;
		
		public bool							IsEveryplayEnabled = true;
		
		private LiveSettingsManager()
		{
		}
		
		static LiveSettingsManager()
		{
			Instance = new LiveSettingsManager();
		}
		
		
		public VersionNumber LatestLiveVersion
		{
			get 
			{
				if (IsLiveSettingsEnabled)					
					return _latestLiveVersion;
				else return default(VersionNumber);
			}
		}
		
		public LiveSettings Settings
		{
			get
			{
				return _settings;
			}
		}
		
		/// <summary>
		/// Shared by load and save: the same key list is read from JSON or written to it depending
		/// on s.Mode.
		/// </summary>
		private void Serialize(SimpleJSerializer s)
		{
			s.Serialize("_lastUpdated",ref _lastUpdatedTimestamp);
			s.Serialize("_lastInstalledVersion",ref _lastInstalledVersionString);
			
			// can't set version numbers directly, since it is a struct
			if (s.Mode == SimpleJSerializer.SerializationMode.SerializeFromJSON)
			{
				// VersionNumber is a struct and cannot be passed by ref here, so it travels as a
				// string and is rebuilt after reading.
				string lldv = string.Empty;
				s.Serialize("latest_live_version",ref lldv);
				_latestLiveVersion = new VersionNumber(lldv);
			}
			else if (s.Mode == SimpleJSerializer.SerializationMode.SerializeToJSON)
			{
				string lldv = _latestLiveVersion.ToString();
				s.Serialize("latest_live_version",ref lldv);
			}
			
			_settings.Serialize(s);
			
		}
		/// <summary>
		/// Writing an empty string makes the next LoadFromStorage skip parsing and keep the
		/// defaults.
		/// </summary>
		public void DeleteLocalData() { PersistentStore.GetInstance(STORE_ID).Set("liveSettings",string.Empty); }
		
		public void Clear()
		{
			_settings.Clear();
		}
		
		public static LiveSettingsManager	Instance
		{
			get;
			private set;
		}
		
		public bool IsLiveSettingsEnabled
		{
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// Initializes liveSettings from persistent storage and tells http party to remember on invoke
		/// 
		/// CAN INVOKE CALLBACK LATER THAN THIS RETURNS!!! although as of now it'll be in the very next frame or instantly
		/// so discrepancies are most likely to be non-measurable. There just is no assertion that it'll be available from now on!
		/// </summary>
		public void Preload (Action pCallback)
		{
			Clear ();
			LoadFromStorage ();
			
			bool upd = false;
			
			// Taken on every call while IsLiveSettingsEnabled is false, so the callback runs
			// before Preload returns.
			if (!IsLiveSettingsEnabled)
			{
				DeleteLocalData ();
				Clear ();
				if(pCallback!=null) 
				{
					pCallback();
				}
			}
			else if (upd || Convert.ToBoolean (_daysBetweenUpdates == 0) || DateTime.Now.Day - DateTimeExtensions.FromUnixTime ((long)_lastUpdatedTimestamp).Day >= _daysBetweenUpdates)
			{
				// Refresh branch: it runs when the interval is 0 or enough days have passed, e.g.
				// last update on day 3, today day 5, interval 2 gives 2 >= 2. The callback is
				// stored so LoadFromInternet can call it once and then clear it.
				_loadedCallback = pCallback;
				LoadFromInternet ();
			}
			else if(pCallback!=null) 
			{
				pCallback();
			}
		}
		
		public bool IsLiveVersion
		{
			get
			{
				return true;
			}
		}
		
		private void LoadFromInternet()
		{
			if (!IsLiveSettingsEnabled)
			{
				if (_loadedCallback!=null)
				{
					_loadedCallback();
					_loadedCallback = null;
				}
				return;
			}

			Timer.StartCoroutine(LoadFromInternet_CR());
		}
				
		private IEnumerator LoadFromInternet_CR()
		{
			return null;
		}
		
		private void LoadFromStorage()
		{
			string liveSettingsJSONString = PersistentStore.GetInstance(STORE_ID).GetString("liveSettings");
			// A missing or empty entry, or JSON that is not an object, leaves the current defaults
			// untouched.
			if (!string.IsNullOrEmpty(liveSettingsJSONString))
			{
				JValue liveSettingsJSON = JValue.Decode(liveSettingsJSONString);
				if (liveSettingsJSON.IsObject)
				{
					Serialize(new SimpleJSerializer(liveSettingsJSON,SimpleJSerializer.SerializationMode.SerializeFromJSON));
				}
			}
		}
		
		private void SaveToStorage()
		{
			if (!IsLiveSettingsEnabled) return;
			
			JValue liveSettingsJSON = JValue.EmptyObject;
			SimpleJSerializer liveSettingsSerializer = new SimpleJSerializer(liveSettingsJSON, SimpleJSerializer.SerializationMode.SerializeToJSON);
			Serialize(liveSettingsSerializer);

			// Stored under the same "liveSettings" key that LoadFromStorage reads and
			// DeleteLocalData blanks.
			PersistentStore.GetInstance(STORE_ID).Set("liveSettings", liveSettingsSerializer.Object.Encode());
		}
	}
}
