/*
 * Implements ITracking on iOS by forwarding each call straight to a native function of the same
 * purpose, holding no state in C#. __Internal means these functions are linked statically into the
 * iOS player rather than loaded from a separate library.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Quaravel.Marketing {
    class AppsFlyerIOS : ITracking {
        // import the dll methods for invocation using the C Sharp code
        [DllImport("__Internal")]
        private static extern void mTrackEvent(string eventName, string eventValue);

        [DllImport("__Internal")]
        private static extern void mSetCurrencyCode(string currencyCode);

        [DllImport("__Internal")]
        private static extern void mSetCustomerUserID(string customerUserID);

        [DllImport("__Internal")]
        private static extern void mGetConversionData();

        [DllImport("__Internal")]
        private static extern void mSetAppsFlyerDevKey(string devKey);

        [DllImport("__Internal")]
        private static extern void mTrackAppLaunch();

        [DllImport("__Internal")]
        private static extern void mSetAppID(string appleAppId);

        public AppsFlyerIOS() { }

        public void trackEvent(string eventName, string eventValue) {
            mTrackEvent(eventName, eventValue);
        }

        public void setCurrencyCode(string currencyCode) {
            mSetCurrencyCode(currencyCode);
        }

        public void setCustomerUserID(string customerUserID) {
            mSetCustomerUserID(customerUserID);
        }

        public void loadConversionData(string callbackObject, string callbackMethod, string callbackErrorMethod) {
            // The native function takes no arguments, so the callback object and method names
            // given here are not forwarded.
            mGetConversionData();
        }

        public void setAppsFlyerKey(string key) {
            mSetAppsFlyerDevKey(key);
        }

        public void trackAppLaunch() {
            mTrackAppLaunch();
        }

        /// <summary>
        /// The app ID reaches native code on this platform. AppsFlyerTracking skips this call when
        /// the ID is empty.
        /// </summary>
        public void setAppID(string appleAppId) {
            mSetAppID(appleAppId);
        }
    }
}
