/*
 * Defines the base ad service that concrete providers extend. Subclasses implement prepare, check,
 * show, hide and remove for each ad location. The base keeps an ad-disable flag in persistent
 * storage, a keyword list, user demographics and per-location counters for throttled showing.
 * Callers usually call PrepareAd, then ShowAd once HasPreparedAd is true, and pOnClosed runs when
 * the ad ends or is skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace EVDAFEN {

    public abstract class AdManager : IInterstitialAdsService {
        public enum AdType {
            Banner,
            Fullscreen
        }

        public enum UserGender {
            Unknown,
            Male,
            Female,
        }

        public struct UserDemographics {
            public UserGender Gender;
            public int        Age;
        }

        public const int PositionTop = -10000;
        public const int PositionBottom = -10001;

        public virtual bool IsAvailable {
            get {
                // Ads count as available unless the DisableAds key exists and is true, so when no
                // key has been written yet, ads are available.
                return !qualeVex.Storage.persistent.Has("DisableAds") || !qualeVex.Storage.persistent.GetBool("DisableAds");
            }
        }

        public virtual void Enable() {
            // Enable and Disable write the same key that IsAvailable reads and change no other
            // state.
            qualeVex.Storage.persistent.Set("DisableAds", false, true);
        }

        public virtual void Disable() {
            qualeVex.Storage.persistent.Set("DisableAds", true, true);
        }



        public abstract void Initialize(string pAppId, string pAppSecret);

        protected List<string> _keywords = new List<string>();
        public virtual IEnumerable<string> Keywords {
            get {
                return _keywords;
            }
            set {
                // The setter copies the sequence, so later changes to the caller's collection do
                // not reach the stored keywords.
                _keywords = new List<string>(value);
            }
        }

        public abstract void RemoveAd(string pAdLocation);

        public abstract void HideAd(string pAdLocation);

        public abstract void UnhideAd(string pAdLocation);

        public abstract void PrepareAd(string pAdLocation, AdType pType);

        public abstract bool HasPreparedAd(string pAdLocation, AdType pType);

        public abstract void ShowAd(string pAdLocation, AdType pType, int pPosition, Action pOnClosed);

        /// <summary>
        /// Holds one countdown per ad location for ShowAdEveryXTimes, written on every call with a
        /// nonzero pHowOften.
        /// </summary>
        protected Dictionary<string, int> _showAdInvocationCounters = new Dictionary<string, int>();

        /// <summary>
        /// Counts calls per location and shows an ad when the countdown reaches zero. For example,
        /// with pStartCounter 3 and pHowOften 5, calls one and two leave 2 and 1, and the third
        /// reaches 0, shows and resets to 5, so the next ad comes on call eight. On every path that
        /// shows nothing, pOnClosed runs at once.
        /// </summary>
        public bool ShowAdEveryXTimes(int pStartCounter, int pHowOften,
                                                  string pAdLocation, AdType pType, int pPosition, Action pOnClosed) {
            // A zero interval never shows an ad and leaves the stored counter untouched.
            if( pHowOften == 0 ) {
                if( pOnClosed != null ) {
                    pOnClosed();
                }

                return false;
            }

            int current = 0;

            if( !_showAdInvocationCounters.TryGetValue(pAdLocation, out current) ) {
                current = pStartCounter;
            }

            current -= 1;

            bool wasShowed = false;

            if( current <= 0 ) {
                if( HasPreparedAd(pAdLocation, pType) ) {
                    current = pHowOften;

                    ShowAd(pAdLocation, pType, pPosition, pOnClosed);

                    wasShowed = true;
                } else {
                    // With no ad ready, the counter becomes 1, so the next call drops it to 0 and
                    // tries again.
                    current = 1;

                    if( pOnClosed != null ) {
                        pOnClosed();
                    }
                }
            } else {
                if( pOnClosed != null ) {
                    pOnClosed();
                }
            }

            _showAdInvocationCounters[pAdLocation] = current;

            return wasShowed;
        }


        /// <summary>
        /// Starts as Unknown gender and age 0 until SetUserDemographics replaces it.
        /// </summary>
        protected UserDemographics _userDemographics = new UserDemographics();

        public void SetUserDemographics(UserDemographics pDemographics) {
            _userDemographics = pDemographics;
        }


        public void ShowAd(string pAdLocation, AdType pType, Action pOnClosed) {
            ShowAd(pAdLocation, pType, 0, pOnClosed);
        }

        public void ShowAd(string pAdLocation, AdType pType) {
            ShowAd(pAdLocation, pType, 0, null);
        }

        public void ShowAd(string pAdLocation, AdType pType, int pPosition) {
            ShowAd(pAdLocation, pType, pPosition, null);
        }


        // Singleton part
        private static AdManager _instance = null;

        public static AdManager Instance {
            get {
                // Falls back to a DummyAdManager on first access, and this getter is the only
                // place that assigns _instance.
                if( _instance == null ) {
                    _instance = new DummyAdManager();
                }

                return _instance;
            }
        }

        protected AdManager() {
        }
    }

    public class DummyAdManager : AdManager {
        public override void Initialize(string pAppId, string pAppSecret) {
        }

        public override void RemoveAd(string pAdLocation) {
        }

        public override void HideAd(string pAdLocation) {
        }


        public override void UnhideAd(string pAdLocation) {
        }

        public override void PrepareAd(string pAdLocation, AdType pType) {
        }

        /// <summary>
        /// Never reports an ad as ready, so ShowAdEveryXTimes on this manager always takes the
        /// retry path and calls pOnClosed directly.
        /// </summary>
        public override bool HasPreparedAd(string pAdLocation, AdType pType) {
            return false;
        }

        public override void ShowAd(string pAdLocation, AdType pType, int pPosition, Action pOnClosed) {
            if( pOnClosed != null ) {
                pOnClosed();
            }
        }
    }

}
