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

    /// <summary>
    /// The menu that opens with an interstitial; MenuManager asks for one when it opens.
    /// </summary>
    public const string InterstitialMenu = "Postgame";

    private static IcyTowerAdManager _gameInstance = null;

    /// <summary>
    /// The game's ad manager; Services initialises it and hands it out as the interstitial ads service.
    /// </summary>
    public static new IcyTowerAdManager Instance {
        get {
            if( _gameInstance == null ) {
                _gameInstance = new IcyTowerAdManager();
            }
            return _gameInstance;
        }
    }

    /// <summary>
    /// Caches the first interstitial once the service is up.
    /// </summary>
    public void InitInterstitialAdsService() {
        PrepareAd(InterstitialMenu, EVDAFEN.AdManager.AdType.Fullscreen);
    }

    /// <summary>
    /// Shows a cached interstitial as the named menu opens, unless ads were turned off, and caches
    /// the next one when it closes.
    /// </summary>
    public void ShowAd( string pMenuName ) {
        if( IsAvailable && HasPreparedAd(pMenuName, EVDAFEN.AdManager.AdType.Fullscreen) ) {
            ShowAd(pMenuName, EVDAFEN.AdManager.AdType.Fullscreen, 0, () => PrepareAd(pMenuName, EVDAFEN.AdManager.AdType.Fullscreen));
        }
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
