using UnityEngine;

namespace Quaravel.Marketing
{
    /// <summary>
    /// Desiged for communication with AppsFlyer native plugin (shared implementation for android and ios)
    /// </summary>
    internal interface ITracking
    {
        /// <summary>
        /// Set Currency code, recommended for all uses
        /// </summary>
        /// <param name="currencyCode">Currency code.</param>
        void setCurrencyCode(string currencyCode);

        /// <summary>
        /// This function must be called as soon as your app know its userID and before "trackAppLaunch()"
        /// Otherwise two users will be counted as one.
        /// </summary>
        void setCustomerUserID(string customerUserID);

        /// <summary>
        /// This method is responsible for loading AppsFlyer Conversion Data (related to Facebook deferred deep link integration)
        /// </summary>
        /// <param name="callbackObject">Pass any gameObject that unity can find at once (should be a singleton).<p/>
        /// Recommendation: use the same gameObject for both callbackObject and callbackMethod</param>
        /// <param name="callbackMethod">Pass the did receive callback method name.</param>
        /// <param name="callbackErrorMethod">Pass the did receive callback error method name.</param>
        void loadConversionData(string callbackObject, string callbackMethod, string callbackErrorMethod);

        /// <summary>
        /// Set the AppsFlyer key
        /// </summary>
        /// <param name="key">AppsFlyer Key that can be obtained from the developers AppsFlyer account.</param>
        void setAppsFlyerKey(string key);

        /// <summary>
        /// Initialize the AppsFlyer
        /// </summary>
        void trackAppLaunch();     // Same as startAppLaunch(default device id)

        /// <summary>
        /// Set the iOS app id
        /// </summary>
        /// <param name="appleAppId">Apple app identifier.</param>
        void setAppID(string appleAppId);

        /// <summary>
        /// Track AppsFlyer events.
        /// </summary>
        /// <param name="eventName">Event name </param>
        /// <param name="eventValue">Event value, should be  a key-value map object.</param>
        void trackEvent(string eventName, string eventValue);
	}
}
