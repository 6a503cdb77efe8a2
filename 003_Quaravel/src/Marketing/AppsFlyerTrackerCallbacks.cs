/*
 * Receives install attribution results on a Unity GameObject and forwards them as one analytics
 * event. Init must run first: it stores the DeltaDNAAnalytics instance and asks the tracker to
 * load conversion data, naming this GameObject and the two handler methods as the callback target.
 * When data arrives, the JSON is flattened into a dictionary of fixed keys and sent as an
 * appsFlyerAttribution game event. Errors are only logged.
 */
using Quaravel.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel.Marketing {
    class AppsFlyerTrackerCallbacks : MonoBehaviour {
        /// <summary>
        /// Stays null until Init. While it is null or analytics is disabled, received data is
        /// parsed but not sent.
        /// </summary>
        private Quaravel.Marketing.DeltaDNAAnalytics _deltaDNA;

        public AppsFlyerTrackerCallbacks() { }

        public void Init(ITracking pAppsFlyer, Marketing.DeltaDNAAnalytics pDeltaDNA) {
            _deltaDNA = pDeltaDNA;
            // This id string pulled off of game object for callback message, callback 
            pAppsFlyer.loadConversionData(base.name, "didReceiveConversionData", "didReceiveConversionDataWithError");
        }

        public void didReceiveConversionDataWithError(string pError) {
            Debug.Log("AppsFlyerDataReceiver: recieved conversion data error = " + pError);
        }

        /// <summary>
        /// Its name and the error handler's name must match the strings passed in Init, since those
        /// strings are all the tracker receives to reach them.
        /// </summary>
        void didReceiveConversionData(string pJson) {
            if (Connect.EnableDebugLogging) {
                Debug.Log("AppsflyerDataReceiver: Conversion data received = " + pJson);
            }
            JValue conversionData = JValue.Parse(pJson);
            if (_deltaDNA != null && _deltaDNA.DeltaDNAEnabled) {
                // Each field falls back to an empty string when its key is absent, so most entries
                // of the event are present even when the data has few keys.
                string afStatus = conversionData.ContainsKey("af_status") ? conversionData["af_status"].StringValue : string.Empty;
                string afMessage = conversionData.ContainsKey("af_message") ? conversionData["af_message"].StringValue : string.Empty;
                string mediaSource = conversionData.ContainsKey("media_source") ? conversionData["media_source"].StringValue : string.Empty;
                string acquisitionChannel = mediaSource;
                string campaign = conversionData.ContainsKey("campaign") ? conversionData["campaign"].StringValue : string.Empty;
                string clickID = conversionData.ContainsKey("clickid") ? conversionData["clickid"].StringValue : string.Empty;
                string siteID = conversionData.ContainsKey("af_siteid") ? conversionData["af_siteid"].StringValue : string.Empty;
                string sub1 = conversionData.ContainsKey("af_sub1") ? conversionData["af_sub1"].StringValue : string.Empty;
                string sub2 = conversionData.ContainsKey("af_sub2") ? conversionData["af_sub2"].StringValue : string.Empty;
                string sub3 = conversionData.ContainsKey("af_sub3") ? conversionData["af_sub3"].StringValue : string.Empty;
                string sub4 = conversionData.ContainsKey("af_sub4") ? conversionData["af_sub4"].StringValue : string.Empty;
                string sub5 = conversionData.ContainsKey("af_sub5") ? conversionData["af_sub5"].StringValue : string.Empty;
                string clickTime = conversionData.ContainsKey("click_time") ? conversionData["click_time"].StringValue : string.Empty;
                string installTime = conversionData.ContainsKey("install_time") ? conversionData["install_time"].StringValue : string.Empty;
                string agency = conversionData.ContainsKey("agency") ? conversionData["agency"].StringValue : string.Empty;
                // Stays false unless is_fb is present and its BoolValue has a value.
                bool isFB = false;
                if (conversionData.ContainsKey("is_fb")) {
                    if (conversionData["is_fb"].BoolValue.HasValue) {
                        isFB = conversionData["is_fb"].BoolValue.Value;
                    }
                }
                string fbAdgroupName = conversionData.ContainsKey("adgroup") ? conversionData["adgroup"].StringValue : string.Empty;
                string fbAdgroupID = conversionData.ContainsKey("adgroup_id") ? conversionData["adgroup_id"].StringValue : string.Empty;
                string fbCampaignID = conversionData.ContainsKey("campaign_id") ? conversionData["campaign_id"].StringValue : string.Empty;
                string fbAdsetName = conversionData.ContainsKey("adset") ? conversionData["adset"].StringValue : string.Empty;
                string fbAdsetID = conversionData.ContainsKey("adset_id") ? conversionData["adset_id"].StringValue : string.Empty;
                string fbAdID = conversionData.ContainsKey("ad_id") ? conversionData["ad_id"].StringValue : string.Empty;

                Dictionary<string, object> attrData = new Dictionary<string, object>();
                // A blank media source is sent as the literal "empty". Example: with only
                // af_status "Organic" in the data, acquisitionChannel is "empty", afAttrStatus is
                // "ORGANIC", afAttrIsFacebook is false and both time keys are left out.
                attrData["acquisitionChannel"] = string.IsNullOrEmpty(acquisitionChannel) ? "empty" : acquisitionChannel;
                attrData["afAttrStatus"] = afStatus.ToUpper(); // Organic, Non-organic (for when user clicks on ad links)
                attrData["afAttrMessage"] = afMessage; // "no-deferred-deeplink-match", "self-attribution" (Also other stuff taht doesn't seem relevant yet)
                attrData["afAttrMediaSource"] = mediaSource; // appsflyer_test_integration "Str", "Organic" (when organic installs)
                attrData["afAttrCampaign"] = campaign; // Campaign Name "Campaign Test Enginering" or "" (empty when organic)
                attrData["afAttrClickID"] = clickID; // af clickID is the receipt ID of click based users
                attrData["afAttrSiteID"] = siteID; // AF Site ID means "site where ad was displayed"
                attrData["afAttrSub1"] = sub1;
                attrData["afAttrSub2"] = sub2;
                attrData["afAttrSub3"] = sub3;
                attrData["afAttrSub4"] = sub4;
                attrData["afAttrSub5"] = sub5;
                // Unlike the other fields, the click and install times are added only when
                // non-empty, so these keys may be missing from the event.
                if (!String.IsNullOrEmpty(clickTime)) {
                    attrData["afAttrClickTime"] = clickTime;
                }
                if (!String.IsNullOrEmpty(installTime)) {
                    attrData["afAttrInstallTime"] = installTime;
                }
                attrData["afAttrAgency"] = agency; // Tune Affiliate value
                attrData["afAttrIsFacebook"] = isFB; // Is Facebook Attribution

                // These ad group, campaign, ad set and ad ids are always sent, as empty strings
                // when absent.
                attrData["afAttrAdgroupName"] = fbAdgroupName;
                attrData["afAttrAdgroupID"] = fbAdgroupID;
                attrData["afAttrCampaignID"] = fbCampaignID;
                attrData["afAttrAdsetName"] = fbAdsetName;
                attrData["afAttrAdsetID"] = fbAdsetID;
                attrData["afAttrAdID"] = fbAdID;

                _deltaDNA.SendGameEvent("appsFlyerAttribution", attrData);
                if (Connect.EnableDebugLogging) {
                    Debug.Log("AppsflyerDataReceiver: Sent AppsFlyerAttribution.");
                }
            }
        }
    }
}
