/*
 * Adapts Chartboost's Android plugin to AdManager for fullscreen interstitials only. ShowAd stores
 * the caller's close callback in a single field, and both the finish event and the load-failure
 * event lead to HandleClosedInterstitial, which clears the callback and runs it. In the Unity
 * editor the plugin is never called: an ad always counts as prepared and closes at once.
 */
using System;
using UnityEngine;



namespace EVDAFEN {
    public class ChartboostAdManager : AdManager {
        public override bool IsAvailable {
            get { return base.IsAvailable; }
        }

        /// <summary>
        /// Only one pending close callback is held, so a second ShowAd before the first ad closes
        /// replaces it.
        /// </summary>
        private Action _closeCallback;

        public override void Initialize(string pAppId, string pAppSecret) {
            Debug.Log("Initializing ChartBoost");

            ChartBoostAndroidManager.didFinishInterstitialEvent += HandleClosedInterstitial;
            ChartBoostAndroidManager.didFailToLoadInterstitialEvent += HandleFailedInterstitial;
            ChartBoostAndroidManager.didShowInterstitialEvent += delegate(string s) {
                Debug.Log("chartboost: Did show interstitial: " + s);
            };

            ChartBoostAndroid.init(pAppId, pAppSecret, true);
        }

        private void HandleFailedInterstitial(string obj) {
            Debug.LogWarning("Failed interstitial: " + obj.ToString());
            // A failed load is handled as a close, so the waiting caller still gets its callback.
            HandleClosedInterstitial(string.Empty);
        }

        private void HandleClosedInterstitial(string obj) {
            Debug.LogWarning("Closed interstitial: " + obj.ToString());

            if( _closeCallback != null ) {
                // The field is cleared before the call, so a callback that immediately shows
                // another ad can store a new pending callback without it being wiped.
                var cb = _closeCallback;
                _closeCallback = null;

                cb();
            }
        }

        public override void PrepareAd(string pAdLocation, AdType pType) {
            if( pType == AdType.Fullscreen ) {
                ChartBoostAndroid.cacheInterstitial(pAdLocation);
            }
        }

        public override bool HasPreparedAd(string pAdLocation, AdType pType) {
            if( Application.isEditor ) {
                return true;
            }

            if( pType == AdType.Fullscreen ) {
                return ChartBoostAndroid.hasCachedInterstitial(pAdLocation);
            }

            // Banners are never reported as prepared by this provider.
            return false;
        }

        public override void ShowAd(string pAdLocation, AdType pType, int pPosition, Action pOnClosed) {
            if( Application.isEditor ) {
                if( pOnClosed != null ) {
                    pOnClosed();
                }

                return;
            }

            if( pType == AdType.Fullscreen ) {
                _closeCallback = pOnClosed;
                Debug.Log("chartboost: Showing interstitial ad now");
                ChartBoostAndroid.showInterstitial(pAdLocation);
            }
            else {
                Debug.LogWarning(string.Format("Can't show ads of type {0} with this provider", pType));

                if( pOnClosed != null ) {
                    pOnClosed();
                }
            }
        }

        public override void HideAd(string pAdLocation) {
        }

        public override void UnhideAd(string pAdLocation) {
        }

        public override void RemoveAd(string pAdLocation) {
        }


    }
}
