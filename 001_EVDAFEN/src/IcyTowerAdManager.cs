using System;
using EVDAFEN;


/// <summary>
/// Sends fullscreen ads to W3i and banners to Inneractive. It sits outside EVDAFEN, hence the
/// qualified AdType.
/// </summary>
public class IcyTowerAdManager : AdManager {

    InneractiveAdManager _inneractive;
    W3iAdManager _w3i;


    public IcyTowerAdManager() {
        _inneractive = new InneractiveAdManager();
        _w3i = new W3iAdManager();
    }

    public override void Initialize( string pAppId, string pAppSecret ) {
        // Only Inneractive receives the app id; W3iAdManager ignores both arguments.
        _inneractive.Initialize(pAppId, string.Empty);
        _w3i.Initialize(string.Empty, string.Empty);
    }

    /// <summary>
    /// Forwarded to both providers; the W3i versions do nothing.
    /// </summary>
    public override void RemoveAd( string pAdLocation ) {
        _inneractive.RemoveAd(pAdLocation);
        _w3i.RemoveAd(pAdLocation);
    }

    public override void HideAd( string pAdLocation ) {
        _inneractive.HideAd(pAdLocation);
        _w3i.HideAd(pAdLocation);
    }

    public override void UnhideAd( string pAdLocation ) {
        _inneractive.UnhideAd(pAdLocation);
        _w3i.UnhideAd(pAdLocation);
    }

    public override void PrepareAd( string pAdLocation, EVDAFEN.AdManager.AdType pType ) {
        if( pType == EVDAFEN.AdManager.AdType.Fullscreen ) {
            _w3i.PrepareAd(pAdLocation, pType);
        }
        else {
            _inneractive.PrepareAd(pAdLocation, pType);
        }
    }

    public override bool HasPreparedAd( string pAdLocation, EVDAFEN.AdManager.AdType pType ) {
        if( pType == EVDAFEN.AdManager.AdType.Fullscreen ) {
            return _w3i.HasPreparedAd(pAdLocation, pType);
        }
        else {
            return _inneractive.HasPreparedAd(pAdLocation, pType);
        }
    }

    public override void ShowAd( string pAdLocation, EVDAFEN.AdManager.AdType pType, int pPosition, Action pOnClosed ) {
        if( pType == EVDAFEN.AdManager.AdType.Fullscreen ) {
            _w3i.ShowAd(pAdLocation, pType, pPosition, pOnClosed);
        }
        else {
            _inneractive.ShowAd(pAdLocation, pType, pPosition, pOnClosed);
        }
    }
}
