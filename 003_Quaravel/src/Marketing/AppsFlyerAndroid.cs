/*
 * Implements ITracking on Android by calling static Java methods through AndroidReflection. The
 * Java library object and its Unity helper are looked up lazily and cached in static fields, so
 * all instances share them. Calls that need an Android context fetch the current Unity activity
 * each time rather than caching it.
 */
using System;
using UnityEngine;

namespace Quaravel.Marketing {
    class AppsFlyerAndroid : ITracking {
        // AppsFlyer Class
        private static System.Object _appsFlyer;
        // AppsFlyer callback handler
        private static System.Object _appsFlyerUnityHelper;

        public AppsFlyerAndroid() { }

        public void trackEvent(string eventName, string eventValue) {
            // The activity is read from the Unity player class on every call and passed as the
            // Java context.
            System.Object activity = AndroidReflection.GetStaticFromUnityPlayer<System.Object>("currentActivity");
            AndroidReflection.CallStatic(GetAppsFlyer(), "sendTrackingWithEvent", new object[] { activity, eventName, eventValue });
        }

        public void setCurrencyCode(string currencyCode) {
            AndroidReflection.CallStatic(GetAppsFlyer(), "setCurrencyCode", new object[] { currencyCode });
        }

        public void setCustomerUserID(string customerUserID) {
            AndroidReflection.CallStatic(GetAppsFlyer(), "setAppUserId", new object[] { (object)customerUserID });
        }

        public void loadConversionData(string callbackObject, string callbackMethod, string callbackErrorMethod) {
            System.Object activity = AndroidReflection.GetStaticFromUnityPlayer<System.Object>("currentActivity");
            // The helper receives the callback object name and the two method names, so conversion
            // results can be delivered back by name.
            AndroidReflection.CallStatic(GetAppsFlyerUnityHelper(), "createConversionDataListener", new object[] { activity, callbackObject, callbackMethod, callbackErrorMethod });
        }

        public void setAppsFlyerKey(string key) {
            if (Connect.EnableDebugLogging) {
                Debug.Log("AppsFlyer: Setting Development Key");
            }
            AndroidReflection.CallStatic(GetAppsFlyer(), "setAppsFlyerKey", new object[] { key });
        }

        public void trackAppLaunch() {
            System.Object activity = AndroidReflection.GetStaticFromUnityPlayer<System.Object>("currentActivity");
            AndroidReflection.CallStatic(GetAppsFlyer(), "sendTracking", new object[] { activity });
            if (Connect.EnableDebugLogging) {
                Debug.Log("AppsFlyer: Tracking app launch");
            }
        }

        /// <summary>
        /// Has no body, so the app ID is not passed on Android.
        /// </summary>
        public void setAppID(string appleAppId) { }

        private static System.Object GetAppsFlyer() {
            // Looked up only on Android and only while still null; on other platforms this returns
            // null.
            if (_appsFlyer == null && Application.platform == RuntimePlatform.Android) {
                _appsFlyer = AndroidReflection.GetAndroidInstance("com.appsflyer.AppsFlyerLib");
            }
            return _appsFlyer;
        }

        private static System.Object GetAppsFlyerUnityHelper() {
            if (_appsFlyerUnityHelper == null && Application.platform == RuntimePlatform.Android) {
                _appsFlyerUnityHelper = AndroidReflection.GetAndroidInstance("com.appsflyer.AppsFlyerUnityHelper");
            }
            return _appsFlyerUnityHelper;
        }
    }
}
