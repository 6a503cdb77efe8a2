/*
 * Decides from a bundled JSON settings asset whether install and event tracking is active, then
 * picks the iOS or Android ITracking implementation and starts it. The constructor runs
 * LoadAppsFlyerSettings before Init, and Init only acts when _enabled was set true. That happens
 * only on iOS or Android, so _appsFlyer is always assigned there. When a DeltaDNAAnalytics
 * instance is enabled, a persistent callback object is also created to forward attribution data to
 * it. SetCustomerId and TrackEvent only log a message while tracking is disabled.
 */
using System;
using Quaravel.JSON;
using Quaravel.Marketing;
using UnityEngine;

namespace Quaravel {
    public class AppsFlyerTracking {
        private string _devKey;
        private string _appID;
        private bool _enabled = false;
        private ITracking _appsFlyer = null;
        private Marketing.DeltaDNAAnalytics _deltaDNA;

        internal AppsFlyerTracking(Marketing.DeltaDNAAnalytics pDeltaDNA) {
            _deltaDNA = pDeltaDNA;

            LoadAppsFlyerSettings();
            Init();
        }

        // Initialize local variables
        internal void Init() {
            if (_enabled) {
                // Send data to connector depending on which platform we are running on
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                    _appsFlyer = new AppsFlyerIOS();
                } else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
                    _appsFlyer = new AppsFlyerAndroid();
                }
                if (Connect.EnableDebugLogging) {
                    Debug.Log("Appsflyer Initialization devKey set: " + !String.IsNullOrEmpty(_devKey));
                    Debug.Log("Appsflyer Initialization appID: " + _appID);
                }
                // The dev key is set before the optional app ID and before launch is tracked. An
                // empty app ID is skipped here; on iOS it has already disabled tracking during
                // loading.
                _appsFlyer.setAppsFlyerKey(_devKey);
                if (!String.IsNullOrEmpty(_appID)) {
                    _appsFlyer.setAppID(_appID);
                }
                if (_deltaDNA != null && _deltaDNA.DeltaDNAEnabled) {
                    CreateDataReceiver();
                }
                _appsFlyer.trackAppLaunch();
            }
        }

        internal void CreateDataReceiver() {
            // Creates at most one receiver: if an AppsFlyerTrackerCallbacks component already
            // exists in the scene, nothing is added. DontDestroyOnLoad keeps the object across
            // scene loads, and its name is what the receiver hands to the tracker as the callback
            // target.
            if (UnityEngine.Object.FindObjectOfType(typeof(AppsFlyerTrackerCallbacks)) == null) {
                GameObject appsFlyerDataReceiver = new GameObject("AppsFlyerTrackerCallbacks");
                UnityEngine.Object.DontDestroyOnLoad(appsFlyerDataReceiver);
                AppsFlyerTrackerCallbacks helper = appsFlyerDataReceiver.AddComponent<AppsFlyerTrackerCallbacks>();
                helper.Init(_appsFlyer, _deltaDNA);
            }
        }

        internal void SetCustomerId(string pCustomerID) {
            if (_enabled) {
                _appsFlyer.setCustomerUserID(pCustomerID);
            } else {
                Debug.Log("AppsFlyer not enabled");
            }
        }

        public void TrackEvent(string pEventName, string pEventValue) {
            if (_enabled) {
                _appsFlyer.trackEvent(pEventName, pEventValue);
            } else {
                Debug.Log("AppsFlyer not enabled");
            }
        }

        public bool Enabled {
            get {
                return _enabled;
            }
        }

        internal void LoadAppsFlyerSettings() {
            JValue appsFlyerConfigJSON = GetAppsFlyerConfigJSON();
            if (appsFlyerConfigJSON == null || (UnityEngine.Application.platform != UnityEngine.RuntimePlatform.Android && UnityEngine.Application.platform != UnityEngine.RuntimePlatform.IPhonePlayer)) {
                Debug.LogWarning("Not setup or running from editor, AppsFlyer won't be active");
                _enabled = false;
            } else {
                // If BoolValue is null the flag counts as false.
                _enabled = appsFlyerConfigJSON["AppsFlyerEnabled"].BoolValue ?? false;
                _devKey = appsFlyerConfigJSON["AppsFlyerDevKey"].StringValue;
                _appID = appsFlyerConfigJSON["AppsFlyerAppID"].StringValue;
            }
            // Only the first matching branch runs. A missing dev key disables tracking; otherwise
            // a missing app ID disables it on iOS, even when it was already off. On Android the
            // app ID is optional.
            if (_enabled && String.IsNullOrEmpty(_devKey)) {
                Debug.LogWarning("Unable to init AppsFlyer due to missing config. Please configure in menu Quaravel/Settings...");
                _enabled = false;
            } else if (String.IsNullOrEmpty(_appID) && UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer) {
                Debug.LogWarning("Unable to init AppsFlyer due to missing iOS App ID.");
                _enabled = false;
            } else if (!_enabled) {
                Debug.Log("AppsFlyer is not enabled");
            }
        }

        internal JValue GetAppsFlyerConfigJSON() {
            // Resources.Load takes the asset name without its extension. Null is returned when the
            // asset is absent or its text parses to null, and the caller treats null as not
            // configured.
            TextAsset connectConfig = (TextAsset)Resources.Load("SoldeNoSettings", typeof(TextAsset));
            if (connectConfig == null) {
                Debug.LogError("Could not find critical file \"/Assets/Resources/SoldeNoSettings.json\". Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
                return null;
            }
            JValue result = JValue.Parse(connectConfig.text);
            if (result == null) {
                Debug.LogError("\"/Assets/Resources/SoldeNoSettings.json\" is not valid JSON. Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
                return null;
            }
            return result;
        }
    }
}
