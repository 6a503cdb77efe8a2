/*
 * Forwards ad calls to the W3iAdapter singleton's interstitial methods. Ad type and location are
 * ignored, so banner requests also use the interstitial cache, and remove, hide and unhide do
 * nothing.
 */
using System;

namespace EVDAFEN {
    public class W3iAdManager : AdManager {
        public override void Initialize( string pAppId, string pAppSecret ) {
            // Only evaluates W3iAdapter.Instance, and the comparison result is discarded.
            W3iAdapter.Instance.Equals(null);
        }

        public override void RemoveAd( string pAdLocation ) {
        }

        public override void HideAd( string pAdLocation ) {
        }

        public override void UnhideAd( string pAdLocation ) {
        }

        public override void PrepareAd( string pAdLocation, AdManager.AdType pType ) {
            W3iAdapter.Instance.CacheInterstitial();
        }

        public override bool HasPreparedAd( string pAdLocation, AdManager.AdType pType ) {
            return W3iAdapter.Instance.HasCachedInterstitial;
        }

        public override void ShowAd( string pAdLocation, AdManager.AdType pType, int pPosition, Action pOnClosed ) {
            W3iAdapter.Instance.ShowInterstitial(pOnClosed);
        }
    }
}
