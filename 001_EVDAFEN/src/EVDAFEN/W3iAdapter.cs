/*
 * Lazy singleton that starts the NativeX SDK from build variables and wraps its offer wall,
 * interstitial, featured offer and currency features. The constructor starts the SDK, and the
 * adapter counts as initialized only once the SDK's init callback reports success; until then most
 * public calls log and return. Interstitials and featured offers are fetched ahead of use and
 * fetched again after use, and SDK events update the cached flags. Redeemed currency is polled
 * after init and on resume, but only while something listens to RedeemedCurrency.
 */
namespace EVDAFEN
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class W3iAdapter
	{		
		private bool _initializing;
		private bool _initialized;
		private string _appName;
		private string _appId;
		
		/// <summary>
		/// Set by ShowInterstitial and cleared just before it runs, so each show fires its callback
		/// at most once.
		/// </summary>
		private Action _closeCallback;

		private NativeXAndroid _android;
		private NativeXiOS _ios;

		/// <summary>
		/// True while a shown interstitial is waiting for its completed or failed action event.
		/// </summary>
		private bool _isShowingInterstitial;
		/// <summary>
		/// Blocks duplicate cache requests until the load event answers.
		/// </summary>
		private bool _isCachingInterstitial;

		private static W3iAdapter _instance;

		// Events
		public static event Action<List<KeyValuePair<string, int>>> RedeemedCurrency;

		private W3iAdapter()
		{
			Initialize();
		}

		public bool HasCachedFeaturedOffer { get; private set; }
		public bool HasCachedInterstitial { get; private set; }
		public bool IsInitialized { get { return _initialized; } }

		public void ShowOfferWall()
		{
			if( !_initialized )
			{
				Debug.LogWarning( "Can't show offer wall - not initialized" );
				return;
			}

			NativeXCore.showRewardWebOfferwall();
		}
		
		public void CacheInterstitial()
		{
			if( !_initialized )
			{
				Debug.Log( "Can't cache interstitial - not initialized" );
				return;
			}

			if( HasCachedInterstitial || _isCachingInterstitial )
			{
				Debug.Log( "No need to cache an interstitial, we already have one" );
				return;
			}

			Debug.Log( "Caching an interstitial..." );
			_isCachingInterstitial = true;
			NativeXCore.getAndCacheInterstitial();
		}

		/// <summary>
		/// This call does not check initialization, and a second call before dismissal replaces the
		/// pending callback.
		/// </summary>
		public void ShowInterstitial( Action pOnClosed )
		{
			_closeCallback = pOnClosed;
			_isShowingInterstitial = true;

			if( HasCachedInterstitial )
			{
				Debug.Log( "W3i showing cached interstitial" );
				// The cached ad is used up here; OnInterstitialDismissed caches a new one
				// afterwards.
				HasCachedInterstitial = false;
				NativeXCore.showCachedInterstitial();
			}
			else
			{
				Debug.Log( "W3i trying to show non-cached interstitial" );
				NativeXCore.showInterstitial();
			}
		}

		public void ShowFeaturedOffer()
		{
			if( Application.isEditor )
			{
				Debug.Log( "Not showing featured offer: Is in editor" );
				return;
			}

			// We're not initialized
			if( !_initialized )
			{
				Debug.LogWarning( "Can't show featured offer: Not initialized" );
				return;
			}

			if( Application.internetReachability == NetworkReachability.NotReachable )
			{
				Debug.LogWarning( "Can't show featured offer: No internet connection" );
				return;
			}

			// After showing, the next offer is requested at once, and OnFeaturedOfferAvailable
			// sets the flag again when it loads.
			if( HasCachedFeaturedOffer )
			{
				HasCachedFeaturedOffer = false;
				NativeXCore.showCachedFeaturedOffer();
				NativeXCore.getAndCacheFeaturedOffer();
			}
			else
			{
				Debug.LogWarning( "No cached offer" );
			}
		}

		public void PostAction( int pActionId )
		{
			if( Application.isEditor )
			{
				return;
			}

			// We're not initialized
			if( !_initialized )
			{
				Debug.LogWarning( "Can't post that an action was taken: Not initialized" );
				return;
			}
			
			// Reports the action using the platform configurations built in Initialize.
			NativeXCore.actionTaken( _android, _ios );
		}
		
		/// <summary>
		/// Only the constructor calls this, so if the build variables are missing the singleton
		/// stays uninitialized for the life of the app.
		/// </summary>
		private void Initialize()
		{
			if( _initialized || _initializing )
			{
				Debug.Log( "Already initializing NativeX" );
				return;
			}

			qualeVex.BuildVariables.TryGetNamed( "W3iName", out _appName );
			qualeVex.BuildVariables.TryGetNamed( "W3iAppId", out _appId );

			// Required variables not set
			if( string.IsNullOrEmpty( _appId ) || string.IsNullOrEmpty( _appName ) )
			{
				Debug.LogError( "Please set the W3iName and W3iAppId build variables" );
				return;
			}
			
			_initializing = true;

			Debug.Log( "Initializing NativeX start" );
			// int.Parse throws if W3iAppId is not a whole number.
			_android = new NativeXAndroid( int.Parse( _appId ), "com.belvotor.icytowerclassic", _appName, "belvotor" );
			_ios = new NativeXiOS( int.Parse( _appId ), _appName, "belvotor" );

			Debug.Log( "Creating NativeX handler now" );
			GameObject handlerObject = new GameObject( "NativeXHandler" );
			handlerObject.AddComponent<NativeXHandler>();
			UnityEngine.Object.DontDestroyOnLoad( handlerObject.gameObject );
			// Handlers are attached before NativeXCore.intitialization, so the first callbacks
			// already have a listener.
			NativeXHandler.e_balanceTransfered += OnRedeemedGameBalances;
			NativeXHandler.e_didInterstitialLoad += OnAdContentExists;
			NativeXHandler.e_actionCompleted += OnActionCompleted;
			NativeXHandler.e_actionFailed += OnActionFailed;
			NativeXHandler.e_didSDKinitialize += FinishInitialization;
			NativeXHandler.e_didFeaturedOfferLoad += OnFeaturedOfferAvailable;

			qualeVex.ApplicationPausedOrResumed += OnPause;

			Debug.Log( "Initializing NativeX now" );
			NativeXCore.intitialization( _android, _ios );
		}

		/// <summary>
		/// Ignores repeat calls once initialized; on success it fetches a featured offer and an
		/// interstitial ahead of use.
		/// </summary>
		private void FinishInitialization( bool pSuccess )
		{
			if( _initialized )
			{
				return;
			}

			if( pSuccess )
			{
				Debug.Log( "NativeX Initialized OK" );
				_initialized = true;

				NativeXCore.getAndCacheFeaturedOffer();
				NativeXCore.getAndCacheInterstitial();

				if( RedeemedCurrency != null )
				{
					// Check if we have redeemed currency
					NativeXCore.redeemCurrency();
				}
			}
			else
			{
				Debug.Log( "Failed NativeX initialization" );
			}
		}

		/// <summary>
		/// Turns each balance into an (external currency id, amount) pair before raising
		/// RedeemedCurrency.
		/// </summary>
		private void OnRedeemedGameBalances( List<NativeXBalance> pBalances )
		{
			// Pass it on
			List<KeyValuePair<string, int>> vals = new List<KeyValuePair<string, int>>();
			foreach( NativeXBalance balance in pBalances )
			{
				vals.Add( new KeyValuePair<string, int> (balance.ExternalCurrencyId, balance.Amount ));
			}
			if( RedeemedCurrency != null )
			{
				RedeemedCurrency( vals );
			}
		}
		
		/// <summary>
		/// Answers a cache request by clearing the in-flight flag and recording whether an ad is
		/// ready.
		/// </summary>
		private void OnAdContentExists( bool pExists )
		{
			Debug.Log( "NativeX ad content exists: " + pExists );
			_isCachingInterstitial = false;
			HasCachedInterstitial = pExists;
		}

		// Handle when an action completes
		private void OnActionCompleted( string pType )
		{
			// Only the action type tested here ends a showing interstitial; other types are
			// ignored.
			if( _isShowingInterstitial && pType == "6" ) // インタースティシャル
			{
				_isShowingInterstitial = false;
				OnInterstitialDismissed( true );
			}
		}

		// Handle when an action fails
		private void OnActionFailed( string pType )
		{
			if( _isShowingInterstitial && pType == "6" ) // インタースティシャル
			{
				_isShowingInterstitial = false;
				OnInterstitialDismissed( false );
			}
		}

		private void OnInterstitialDismissed( bool obj )
		{
			Debug.Log( "NativeX ad was dismissed" );
			// The field is cleared before the call, so a callback that starts another interstitial
			// keeps its new callback.
			Action a = _closeCallback;

			if( a != null )
			{
				_closeCallback = null;
				a();
			}
		
			if( !HasCachedInterstitial )
			{
				CacheInterstitial();
			}
		}
		
		private void OnFeaturedOfferAvailable( bool pOk )
		{
			HasCachedFeaturedOffer = pOk;
			Debug.Log( string.Format( "Loaded featured offer: " + HasCachedFeaturedOffer ));
		}

		/// <summary>
		/// Only on resume, asks NativeX for redeemed currency if the adapter is initialized and
		/// something is listening.
		/// </summary>
		private void OnPause( bool pPaused )
		{
			if( !pPaused && _initialized && RedeemedCurrency != null )
			{
				// Check if we have redeemed currency
				NativeXCore.redeemCurrency();
			}
		}

		public static W3iAdapter Instance
		{
			get
			{
				// Created on first access, which also starts the SDK.
				if( _instance == null )
				{
					_instance = new W3iAdapter();
				}

				return _instance;
			}
		}
	}
}
