/*
 * Events from SendGameEvent and SendQuaravelEvent are queued in _events through SendEvent, and
 * flushed by SendPendingEvents when the network is reachable. SendEventData records a one-target
 * batch into the SDK, starts an upload and keeps one shared _sendingAsr while it runs.
 * CheckForPendingUpload polls the SDK until the upload ends, then completes that Async and flushes
 * again. Settings come lazily from a JSON text asset under Resources: LoadDeltaSettings fills the
 * enable flags, and LoadDeltaDNAGameSettings fills the game target and _isGameConfigured.
 * Engagement requests and uploads share the one started SDK target, so each restarts the SDK on
 * its own target first.
 */
using System;
using System.Collections.Generic;
using Quaravel.DeltaDNA;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel.Marketing
{
	/// <summary>
	/// Wraps the SDK singleton with two targets: the game's own settings from the bundled config
	/// and a fixed Quaravel target. Events queue in memory and go out per target, game events
	/// first.
	/// </summary>
	class DeltaDNAAnalytics : Analytics
	{
        /// <summary>
        /// Keys and endpoints for one target. SendPendingEvents splits the queue between targets by
        /// comparing Name.
        /// </summary>
        internal class DeltaDNATargetSettings
        {
            public string Name;
            public string DevKey;
            public string LiveKey;
            public string CollectURL;
            public string EngageURL;
        }

        /// <summary>
        /// Events not yet recorded into the SDK. SendEventData removes entries as it records them,
        /// and entries stay here while offline, uploading or cleared.
        /// </summary>
        private List<EventData> _events;
		/// <summary>
		/// Persistent store key under which GetUserId keeps the generated user id.
		/// </summary>
		private string _userIdKey = "connect.DeltaUserIdKey";
		/// <summary>
		/// Picks LiveKey over DevKey for both targets; it is set once in the constructor.
		/// </summary>
		private bool _isUsingProductionHost;
        /// <summary>
        /// Non-null while an upload is running. SendEventData hands this same Async back instead of
        /// starting a second upload.
        /// </summary>
        private Async _sendingAsr;
		/// <summary>
		/// True only when DeltaDNA is enabled and all five game target fields are non-empty. It
		/// stays false until DeltaDNAGameSettings is first read.
		/// </summary>
		private bool _isGameConfigured;
        /// <summary>
        /// Set by Clear. After that SendEventData completes at once without recording, so queued
        /// events remain in _events.
        /// </summary>
        private bool _isCleared;
        private PersistentStore _persistentStore;

        /// <summary>
        /// Null until first read. LoadDeltaSettings fills both nullable flags on every path, so the
        /// cast in each getter always sees a value.
        /// </summary>
        private bool? _enableApplePush;
        /// <summary>
        /// THIS SHOULD BE READ ONLY
        /// Value set by delta config json file, you must save settings from settings window for json file to be updated
        /// </summary>
        internal bool EnableApplePush
        {
            get
            {
                if (!_enableApplePush.HasValue)
                {
                    LoadDeltaSettings();
                }
                return (bool)_enableApplePush;
            }
        }

        private bool? _deltaDNAEnabled;
        /// <summary>
        /// THIS SHOULD BE READ ONLY
        /// Value set by delta config json file, you must save settings from settings window for json file to be updated
        /// </summary>
        internal bool DeltaDNAEnabled
        {
            get
            {
                if (!_deltaDNAEnabled.HasValue)
                {
                    LoadDeltaSettings();
                }
                return (bool)_deltaDNAEnabled;
            }
        }

        private DeltaDNATargetSettings _gameSettings;
        /// <summary>
        /// Loaded on first access. When DeltaDNA is enabled, that access is normally the
        /// constructor's SetTarget call, which also decides _isGameConfigured.
        /// </summary>
        private DeltaDNATargetSettings DeltaDNAGameSettings
        {
            get
            {
                if (_gameSettings == null)
                {
                    LoadDeltaDNAGameSettings();
                }
                return _gameSettings;
            }
        }

        private DeltaDNATargetSettings _quaravelSettings;
        /// <summary>
        /// Built once in memory from fixed values; it is never read from the config file.
        /// </summary>
        private DeltaDNATargetSettings DeltaDNAQuaravelSettings
        {
            get
            {
                if (_quaravelSettings == null)
                {
                    _quaravelSettings = new DeltaDNATargetSettings
                    {
                        Name = "QUARAVEL",
                        DevKey = "YOUR_DELTADNA_DEV_KEY",
                        LiveKey = "YOUR_DELTADNA_LIVE_KEY",
                        CollectURL = "collect.deltadna.example/collect/api",
                        EngageURL = "engage.deltadna.example"
                    };
                }
                return _quaravelSettings;
            }
        }

        internal bool EnableDebugLogging
        {
            // Reads and writes the SDK singleton's own setting. When it is true, SendEvent logs
            // each event before flushing.
            get { return Singleton<SDK>.Instance.Settings.DebugMode; }
            set { Singleton<SDK>.Instance.Settings.DebugMode = value; }
        }

        internal string GameEnvironmentKey
        {
            // For example, on the production host this returns the game config's LiveKey; on any
            // other host it returns DevKey.
            get { return _isUsingProductionHost ? DeltaDNAGameSettings.LiveKey : DeltaDNAGameSettings.DevKey; }
        }

        internal string QuaravelEnvironmentKey
        {
            get { return _isUsingProductionHost ? DeltaDNAQuaravelSettings.LiveKey : DeltaDNAQuaravelSettings.DevKey; }
        }

		public DeltaDNAAnalytics(HostConfiguration pHost, PersistentStore pStore)
		{
            _persistentStore = pStore;

		    // Only the Host strings are compared to decide between live and dev keys.
		    if (pHost.Host == HostConfiguration.ProductionHost.Host)
		    {
		        _isUsingProductionHost = true;
		    }
		    else
		    {
		        _isUsingProductionHost = false;
		    }

		    // When disabled, the constructor returns before creating _events or starting the SDK.
		    // Every send and engagement method checks DeltaDNAEnabled before touching either.
		    if (!DeltaDNAEnabled)
		    {
		        return;
		    }
            // Wipes the SDK's persistent data on each construction, before the SDK is started.
            Singleton<SDK>.Instance.ClearPersistentData();

            _events = new List<EventData>();
            Singleton<SDK>.Instance.ClientVersion = Connect.GameBundleVersion;
		    // Turns off automatic background uploads and the SDK's default events. Events then
		    // leave only when SendEventData calls Upload, and gameStarted is sent only if the game
		    // sends it.
		    Singleton<SDK>.Instance.Settings.BackgroundEventUpload = false;
		    Singleton<SDK>.Instance.Settings.OnFirstRunSendNewPlayerEvent = false;
		    Singleton<SDK>.Instance.Settings.OnInitSendGameStartedEvent = false;
            Singleton<SDK>.Instance.Settings.OnInitSendClientDeviceEvent = false;

		    // Reading DeltaDNAGameSettings here loads the game config and sets _isGameConfigured,
		    // which the send and engagement methods check.
		    SetTarget(DeltaDNAGameSettings);
		}

		/// <summary>
		/// Null SDK values become empty strings. SendGameEvent adds these entries only under keys
		/// the caller has not set.
		/// </summary>
		private static Dictionary<string, object> GetGameStartedParams()
		{
			var _params = new Dictionary<string, object>();
			_params.Add("clientVersion", Singleton<SDK>.Instance.ClientVersion ?? string.Empty);
			_params.Add("pushNotificationToken", Singleton<SDK>.Instance.PushNotificationToken ?? string.Empty);
			_params.Add("androidRegistrationID", Singleton<SDK>.Instance.AndroidRegistrationID ?? string.Empty);
			return _params;
		}

        internal override void Clear()
        {
            // Blocks further uploads and clears the SDK's stored data; events already queued stay
            // in memory.
            _isCleared = true;
            Singleton<SDK>.Instance.ClearPersistentData();
        }

		private void SetTarget(DeltaDNATargetSettings pTargetSettings)
		{
			// Restarts the SDK on every switch between game and Quaravel targets, so events
			// recorded after this call go to the target chosen here.
			Singleton<SDK>.Instance.StartSDK(
                _isUsingProductionHost ? pTargetSettings.LiveKey : pTargetSettings.DevKey, 
                pTargetSettings.CollectURL, 
                pTargetSettings.EngageURL, 
                this.GetUserId());
		}

		/// <summary>
		/// Returns the id stored under _userIdKey. On the first call it generates a GUID string and
		/// saves it, so later target switches pass the same id to StartSDK.
		/// </summary>
		internal string GetUserId()
		{
			if (_persistentStore.Has(_userIdKey))
			{
				return _persistentStore.GetString(_userIdKey);
			}
			string userId = Guid.NewGuid().ToString();
            _persistentStore.Set(_userIdKey, userId);
			return userId;
		}

        public override Async<Dictionary<string, object>> RequestGameEngagement(string pEngagementPoint)
		{	
			return RequestGameEngagement(pEngagementPoint, new Dictionary<string, object>());
		}

        public override Async<Dictionary<string, object>> RequestGameEngagement(string pEngagementPoint, Dictionary<string, object> pParameters)
        {
            // Returns an already completed empty dictionary when the game config is incomplete or
            // DeltaDNA is off. Callers therefore always receive an Async that will complete.
            if (!_isGameConfigured || !DeltaDNAEnabled)
            {
                return Async.MakePrecompleted(new Dictionary<string, object>());
            }
            SetTarget(DeltaDNAGameSettings);
            Async<Dictionary<string, object>> engageAsr = RequestEngagement(pEngagementPoint, pParameters);
            return engageAsr;
        }

        internal override Async<Dictionary<string, object>> RequestQuaravelEngagement(string pEngagementPoint, Dictionary<string, object> pParameters)
        {
            if (!DeltaDNAEnabled)
            {
                return Async.MakePrecompleted(new Dictionary<string, object>());
            }
            // The Quaravel target still needs _isGameConfigured, because RequestEngagement checks
            // it again.
            SetTarget(DeltaDNAQuaravelSettings);
            Async<Dictionary<string, object>> engageAsr = RequestEngagement(pEngagementPoint, pParameters);
            return engageAsr;
        }

        /// <summary>
        /// Completes with the response's "parameters" entry, or with an empty dictionary when the
        /// response is null or lacks that key. The cast expects that entry to be a
        /// Dictionary&lt;string, object&gt;.
        /// </summary>
        private Async<Dictionary<string, object>> RequestEngagement(string pEngagementPoint, Dictionary<string, object> pParameters)
        {
            if (!_isGameConfigured || !DeltaDNAEnabled)
            {
                return Async.MakePrecompleted(new Dictionary<string, object>());
            }

            var engageAsr = new Async<Dictionary<string, object>>();

            Singleton<SDK>.Instance.RequestEngagement(pEngagementPoint, pParameters, pResponse =>
            {
                var parameters = new Dictionary<string, object>();
                if (pResponse != null && pResponse.ContainsKey("parameters"))
                {
                    parameters = (Dictionary<string, object>)pResponse["parameters"];
                }
                engageAsr.Complete(parameters);
            });

            return engageAsr;
        }

        /// <summary>
        /// The event is always queued first. If the device is offline, it waits until a later
        /// SendEvent or the end of an upload calls SendPendingEvents.
        /// </summary>
        private void SendEvent(DeltaDNATargetSettings pTargetSettings, string pKey, Dictionary<string, object> pArgs)
        {
            var evData = new EventData
            {
                DeltaTargetSettings = pTargetSettings,
                EventName = pKey,
                EventContent = pArgs
            };
            _events.Add(evData);
            if (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (Singleton<SDK>.Instance.Settings.DebugMode)
                {
                    LogEvent(evData);
                }
                SendPendingEvents();
                return;
            }
            UnityEngine.Debug.LogWarning("No internet reachability, will add to event list to send later");
        }

		private void SendPendingEvents()
        {
            // An empty queue returns at once, which also ends the loop where CheckForPendingUpload
            // calls back into this method.
            if (_events.Count <= 0) return;
            var pendingGameEvents = new List<EventData>();
            // Events are matched by target Name. If the game config uses the name "QUARAVEL", both
            // lists hold the same events.
            pendingGameEvents.AddRange(_events.FindAll(e => e.DeltaTargetSettings.Name == DeltaDNAGameSettings.Name));
            
			// Quaravel events are sent only after the game upload finishes, because each batch
			// restarts the SDK with its own target.
			SendEventData(pendingGameEvents)
				.Wait(() => {
                    var pendingQuaravelEvents = new List<EventData>();
                    pendingQuaravelEvents.AddRange(_events.FindAll(e => e.DeltaTargetSettings.Name == DeltaDNAQuaravelSettings.Name));
                    SendEventData(pendingQuaravelEvents);
				});
        }

		private Async SendEventData(List<EventData> pEventDatas)
		{
			// If the SDK is uploading but no Async is held here, a new one is created and polled.
			// The given events are not recorded and stay queued for the next flush.
			if (Singleton<SDK>.Instance.IsUploading && _sendingAsr == null)
			{
				// We have uploaded event but dont know who started it so add Asr and wait for it to finish
				_sendingAsr = new Async();
				CheckForPendingUpload();
				return _sendingAsr;
			}

            if(_isCleared){
                return Async.MakePrecompleted();
            }

			// While an upload runs, events stay in _events and the caller gets the running Async.
			// CheckForPendingUpload flushes again when the upload ends.
			if (_sendingAsr != null)
			{
				return _sendingAsr;
			}

			if (pEventDatas.Count <= 0)
			{
				return Async.MakePrecompleted();
			}

			// The whole batch uses the first event's target; SendPendingEvents builds each batch
			// from a single target name.
			SetTarget(pEventDatas[0].DeltaTargetSettings);
			foreach (EventData evData in pEventDatas)
			{
				Singleton<SDK>.Instance.RecordEvent(evData.EventName, evData.EventContent);
				// The loop runs over the separate batch list, so removing entries from _events
				// inside it is allowed.
				_events.Remove(evData);
			}
			// Upload is started before _sendingAsr is created, and polling follows. Example: the
			// game batch uploads, polling sees IsUploading go false, the Async completes, and the
			// Wait in SendPendingEvents sends the Quaravel batch.
			Singleton<SDK>.Instance.Upload();
			_sendingAsr = new Async();
            CheckForPendingUpload();
			return _sendingAsr;
		}

		private void CheckForPendingUpload()
		{
			// Checks again every 0.3 seconds until the SDK is no longer uploading.
			if (Singleton<SDK>.Instance.IsUploading)
			{
				Timer.Delay(0.3f, () => {
					CheckForPendingUpload();
				});
			}
			else
			{
				if (_sendingAsr == null)
				{
					UnityEngine.Debug.LogWarning("There should be a _currentUpload async obj here");
					return;
				}

				// Cleared before Complete so that waiters, such as the Quaravel send in
				// SendPendingEvents, can start a new upload.
				var oldAsr = _sendingAsr;
				_sendingAsr = null;
				oldAsr.Complete();

                // We might have more events to send
                SendPendingEvents();
			}
		}

        public override void SendGameEvent(string pKey)
        {
            SendGameEvent(pKey, new Dictionary<string, object>());
        }

		public override void SendGameEvent(string pKey, Dictionary<string, object> pArgs)
		{
			if (!_isGameConfigured || !DeltaDNAEnabled)
			{
				return;
			}

			// For "gameStarted", the client version, push token and Android registration id are
			// merged into pArgs in place. A value the caller already supplied for a key is kept.
			if (pKey == "gameStarted")
			{
				var gameArgs = GetGameStartedParams();
				foreach (var kvp in gameArgs)
				{
					if (!pArgs.ContainsKey(kvp.Key))
					{
						pArgs.Add(kvp.Key, gameArgs[kvp.Key]);
					}
				}
			}
			SendEvent(DeltaDNAGameSettings, pKey, pArgs);
		}

		internal override void SendQuaravelEvent(string pKey, bool pAddGameName)
		{
			SendQuaravelEvent(pKey, new Dictionary<string, object>(), pAddGameName);
		}

		internal override void SendQuaravelEvent(string pKey, Dictionary<string, object> pArgs, bool pAddGameName)
		{
			if (!_isGameConfigured || !DeltaDNAEnabled)
			{
				return;
			}

			if (pAddGameName)
			{
				// pArgs is changed in place. Dictionary.Add throws if the caller's map already
				// holds "gameName".
				pArgs.Add("gameName", DeltaDNAGameSettings.Name);
			}
			SendEvent(DeltaDNAQuaravelSettings, pKey, pArgs);
		}

        private void LoadDeltaSettings()
        {
            // A missing or unparsable config file turns both DeltaDNA and Apple push off.
            var settings = GetDeltaConfigJSON();
            if (settings == null)
            {
                _deltaDNAEnabled = false;
                _enableApplePush = false;
                return;
            }

            // A null BoolValue falls back to false.
            _enableApplePush = settings["EnableApplePushNotifications"].BoolValue ?? false;
            _deltaDNAEnabled = settings["DeltaDNAEnabled"].BoolValue ?? false;
        }

        private void LoadDeltaDNAGameSettings()
        {
            // Each of the five fields is copied as given. The checks below treat a null or empty
            // field as missing config whenever DeltaDNA is enabled.
            _gameSettings = new DeltaDNATargetSettings();
            var settings = GetDeltaConfigJSON();
            _gameSettings.Name = settings["DeltaDNAName"].StringValue;
            _gameSettings.DevKey = settings["DeltaDNADevKey"].StringValue;
            _gameSettings.LiveKey = settings["DeltaDNALiveKey"].StringValue;
            _gameSettings.CollectURL = settings["DeltaDNACollectURL"].StringValue;
            _gameSettings.EngageURL = settings["DeltaDNAEngageURL"].StringValue;

            if (DeltaDNAEnabled &&
                (string.IsNullOrEmpty(_gameSettings.DevKey) ||
                 string.IsNullOrEmpty(_gameSettings.LiveKey) ||
                 string.IsNullOrEmpty(_gameSettings.CollectURL) ||
                 string.IsNullOrEmpty(_gameSettings.EngageURL) ||
                 string.IsNullOrEmpty(_gameSettings.Name)))
            {
                UnityEngine.Debug.LogWarning("Unable to init Delta DNA due to missing config. Please configure in menu Quaravel/Settings...");
                _isGameConfigured = false;
            }
            else if (!DeltaDNAEnabled)
            {
                UnityEngine.Debug.Log("Delta DNA is not enabled");
                _isGameConfigured = false;
            }
            else
            {
                _isGameConfigured = true;
            }
        }

        /// <summary>
        /// Logs an error and returns null when the asset is missing or its text does not parse.
        /// Each call loads and parses the asset again.
        /// </summary>
        private JValue GetDeltaConfigJSON()
        {
            // Resources.Load will find any file with extension removed.
            var textAsset = (TextAsset)Resources.Load(@"SoldeNoSettings", typeof(TextAsset));
            if (textAsset == null)
            {
                UnityEngine.Debug.LogError("Could not find critical file \"/Assets/Resources/SoldeNoSettings.json\". Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
                return null;
            }

            JValue settings = JValue.Parse(textAsset.text);

            if (settings == null)
            {
                UnityEngine.Debug.LogError("\"/Assets/Resources/SoldeNoSettings.json\" is not valid JSON. Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
                return null;
            }
            return settings;
        }

        private void LogEvent(EventData pEventData)
        {
            // Builds one multi-line message: the event name, then one "key: value" line per
            // parameter.
            var msg = "Delta DNA Event\nEvent name: " + pEventData.EventName + "\nEvent parameters:\n";
            foreach (string key in pEventData.EventContent.Keys)
            {
                msg += key + ": " + pEventData.EventContent[key] + "\n";
            }
            UnityEngine.Debug.Log(msg);
        }

        /// <summary>
        /// One queued event: the target it belongs to, its name, and its parameter map.
        /// </summary>
        private class EventData
        {
            public DeltaDNATargetSettings DeltaTargetSettings;
            public string EventName;
            public Dictionary<string, object> EventContent;
        }
    }
}
