using Quaravel.Marketing;
using System.Collections.Generic;
using UnityEngine;
using Quaravel.JSON;

namespace Quaravel
{
	/// <summary>
	/// Main entry point for using Quaravel Live Connect.
	/// </summary>
	/// <remarks>
	/// <para>A new instance of this class should be created for each server configuration used.</para>
	/// </remarks>
	public class Connect
	{
		/// <summary>
		/// A set of flags representing different options that change how Connect operates
		/// </summary>
		[System.Flags]
		public enum Options
		{
			/// <summary>
			/// Configures Connect to use no options. Credentials from a previous session are restored automatically.
			/// </summary>
			None = 0,

			/// <summary>
			/// Credentials from a previous session are not automatically restored.
			/// </summary>
			NoSavedCredentials = 1,

			/// <summary>
			/// Data from a previous session is cleared automatically due to authorization failure. You will lose local leaderboard/achievement information if this is set! (pre-release only)
			/// </summary>
			NoSavedData = 2,

			/// <summary>
			/// Requests sent to the server are authenticated with a message authentication code. You must supply a secret key. (production only)
			/// </summary>
			MessageAuthentication = 4,

			/// <summary>
			/// When a local user is ready, switch to a separate data store independent to the device.
			/// </summary>
			PerUserDataStore = 8,

			/// <summary>
			/// Score and achievement data for the local user is only synchronised when requested.
			/// </summary>
			ManualSync = 0x10,

			/// <summary>
			/// The options Connect should use - this contains a default set of recommended options.
			/// </summary>
			Default = Connect.Options.MessageAuthentication
		}


		/// <summary>
		/// The current SDK version information for use in logging and debugging
		/// </summary>
		public static VersionNumber SDKVersion {
			get {
				if (_sdkVersion == null) { //Cached at first usage
					_sdkVersion = new VersionNumber(1, 4, "final");
				}
				return (VersionNumber)_sdkVersion;
			}
		}

		/// <summary>
		/// The game's version number
		/// </summary>
		public static string GameBundleVersion {
			get {
				if (_projectMetaData == null) { //Cached at first usage
					_projectMetaData = new ProjectMetaData();
				}
				return _projectMetaData.BundleVersion;
			}
		}

		/// <summary>
		/// The game's bundle identifier, for example "com.mycompany.mygame"
		/// </summary>
		public static string BundleIdentifier {
			get {
				if (_projectMetaData == null) { //Cached at first usage
					_projectMetaData = new ProjectMetaData();
				}
				return _projectMetaData.BundleIdentifier;
			}
		}

		/// <summary>
		/// The game name set in the Unity build settings
		/// </summary>
		public static string ProductName {
			get {
				if (_projectMetaData == null) { //Cached at first usage
					_projectMetaData = new ProjectMetaData();
				}
				return _projectMetaData.ProductName;
			}
		}

		/// <summary>
		/// The default host for Connect - use <see cref="Quaravel.HostConfiguration.ProductionHost"/>.
		/// </summary>
		public static readonly HostConfiguration DefaultHost = HostConfiguration.ProductionHost;

		/// <summary>
		/// Enables detailed console output of Connect, useful for tracking logic changes or debugging server connection issies.
		/// </summary>
		public static bool EnableDebugLogging = false;

		#region MetaData
		static VersionNumber? _sdkVersion = null;
		static ProjectMetaData _projectMetaData = null;
		#endregion

		const string AccessTokenStorageKey = "AccessToken";
		const string UserIdStorageKey = "AuthedUserId";
		string _clientId, _secretKey, _urlSuffix;
		Options _options;
		IBackend _backend;
		IPaymentBackend _paymentBackend;
		IRemote _remote;
		IUserBackend _userBackend;
		AchievementsManager _achievements;
		LeaderboardManager _leaderboards;
		GroupManager _groupManager;
		UserManager _userManager;
		PaymentManager _paymentManager;
		IAuthorizationService _authorization;
		ISimpleSignupUpgrade _simpleSignupUpgrade;
		AccessToken _cachedAccessToken;
		PersistentStore _globalStore;
		Analytics _analytics;
		AppsFlyerTracking _appsFlyerTracking;
		MarketingEventDispatcher _marketingEventDispatcher;
		ApplicationAnalyticsEvents _applicationAnalyticsEvents;
		AuthorizationAnalyticsEvents _authorizationAnalyticsEvents;
		AchievementsAnalyticsEvents _achievementsAnalyticsEvents;
		LeaderboardAnalyticsEvents _leaderboardAnalyticsEvents;
		PaymentsAnalyticsEvents _paymentsAnalyticsEvents;
		SimpleSignupAnalyticsEvents _simpleSignupAnalyticsEvents;
		PersistentUserData _userData;
		Async<AuthorizationResult> _authAsync;
		bool _authCanTimeOut;
		bool _authTimedOut;

		/// <summary>
		/// Creates a new Connect instance with default options
		/// </summary>
		public Connect() : this(DefaultHost, Options.MessageAuthentication) { }
		HostConfiguration _backendApiHost = HostConfiguration.ProductionHost;

		/// <summary>
		/// Creates a new Connect instance
		/// </summary>
		/// <param name="host">The authentication and backend API server name from <see cref="Quaravel.HostConfiguration"/>.</param>
		/// <param name="options">Options from the <see cref="O:Connect.Options"/> flags enum.</param>
		public Connect(HostConfiguration host, Options options)
		{
			// Log current SDK version for debugging
			Debug.Log("Connect SDK Version: " + SDKVersion.ToString());
			Initialize(host, options);
		}

		#region Internal properties to expose things for testing
		internal Connect(HostConfiguration pHost, Options pOptions, Analytics pAnalytics, IUserBackend pUserBackend = null, ISimpleSignupUpgrade pSimpleSignupUpgrade = null)
		{
			// Log current SDK version for debugging
			
			Debug.Log("Connect SDK Version: " + SDKVersion.ToString());
			Initialize(pHost, pOptions, pAnalytics, pUserBackend, pSimpleSignupUpgrade);
		}

		internal Options CurrentOptions { get { return _options; } }

		/// <summary>
		/// Gets the URL scheme suffix from the current build.
		/// </summary>
		internal string UrlSuffix { get { return _urlSuffix; } }
		#endregion

		/// <summary>
		/// The authentication and backend API server this instance was initialised with
		/// </summary>
		public HostConfiguration BackendApiHost { get { return _backendApiHost; } }

		/// <summary>
		/// An object containing tools for the local user's own data
		/// </summary>
		public PersistentUserData UserData { get { return _userData; } }

		/// <summary>
		/// The client ID this instance was initialised with
		/// </summary>
		public string ClientId { get { return _clientId; } }

		/// <summary>
		/// An API object for managing users and their personal data like friends and groups
		/// </summary>
		public UserManager Users { get { return _userManager; } }

		/// <summary>
		/// An API object for any meta-actions of the generic Live Connect instance and internal APIs
		/// </summary>
		public Analytics Analytics {
			get { return _analytics; }
			// The old analytics and trackers are cleared before the new value is used, so no
			// events go to the replaced instance.
			set {
				if (_analytics != null) {
					_analytics.Clear(); // Clear out any internal variables from the old analytics
					if (_applicationAnalyticsEvents != null)
					{
						_applicationAnalyticsEvents.Clear();
					}
				}

				_analytics = value;
				_appsFlyerTracking = new AppsFlyerTracking(_analytics as DeltaDNAAnalytics);
				ClearMarketingAnalyticTrackers();
				CreateMarketingAnalyticTrackers();
				
			}
		}

		/// <summary>
		/// An API object for setting up third party analytics for events
		/// </summary>
		public AppsFlyerTracking AppsFlyer { get { return _appsFlyerTracking; } }

		internal ApplicationAnalyticsEvents CommonAnalyticsEvents { get { return _applicationAnalyticsEvents; } }

		/// <summary>
		/// The instance being used to communicate with the Connect service, set or get a new backend object using this property
		/// </summary>
		/// <remarks>
		/// An appropriate backend object is automatically created when this is accessed for the first time using a HTTP implementation of <see href="Quaravel.Remote"/>
		/// </remarks>
		public IBackend Backend {
			get {
				if (_backend == null) {
					Backend = new RemoteBackend(_backendApiHost, Remote);
				}
				return _backend;
			}
			// A backend set here always picks up the current client id and cached token.
			set {
				_backend = value;
				_backend.ClientId = _clientId;
				_backend.AccessToken = _cachedAccessToken;
			}
		}
		
		/// <summary>
		/// The instance being used to send network requests to the server, set or get a new remote object using this property
		/// </summary>
		/// <remarks>
		/// Connect uses the HTTP implementation of remote by default, use this for changing host configurations or overriding options
		/// </remarks>
		public IRemote Remote {
			get {
				if (_remote == null) {
					_remote = new HttpRemote(_backendApiHost.Host, _backendApiHost.UriScheme);
					// Message authentication uses the secret key read from the settings file.
					if ((_options & Options.MessageAuthentication) != 0) {
						((HttpRemote)_remote).EnableMessageAuthentication(_secretKey);
					}
				}
				return _remote;
			}
		}

		/// <summary>
		/// An API object for making player payments for in game content via the stores
		/// </summary>
		public PaymentManager Payments {
			get {
				return _paymentManager;
			}
		}

		/// <summary>
		/// An API object for setting and retrieving unlocked achievement data
		/// </summary>
		public AchievementsManager Achievements { get { return _achievements; } }

		/// <summary>
		/// An API object for setting and retrieving leaderboard data
		/// </summary>
		public LeaderboardManager Leaderboards { get { return _leaderboards; } }

		/// <summary>
		/// An instance of the authorization implementation available on this platform
		/// </summary>
		/// <remarks>
		/// Connect will use this by default, set this to your own instance to necessarily use your own implementations
		/// </remarks>
		public IAuthorizationService AuthorizationService
		{
			get {
				if (_authorization == null) {
					_authorization = GetNativeAuthorizationService();
				}
				return _authorization;
			}
			set {
				_authorization = value;
			}
		}

		/// <summary>
		/// Connect automatically creates an appropriate authorization service on your current platform, this calls that method
		/// </summary>
		public IAuthorizationService GetNativeAuthorizationService()
		{
			// The editor always gets the editor service, whatever the build target.
			if (Application.isEditor) {
				return new EditorAuthorization(_backendApiHost, _clientId);
			}

			switch(Application.platform)
			{
			case RuntimePlatform.Android:
				return new AndroidAuthorization(_clientId, _backendApiHost);
			case RuntimePlatform.IPhonePlayer:
				return new IPhoneAuthorization(_backendApiHost, _clientId, _urlSuffix);
			default:
				// Platforms other than Android and iOS have no authorization service.
				throw new System.NotSupportedException();
			}
		}

		/// <summary>
		/// Returns true if the authorization service has its other client needed available on this device - in other words, if the official app on the current platform used for authorization is installed
		/// </summary>
		public bool IsClientInstalled { get { return AuthorizationService.IsClientInstalled; } }

		#region Simple Signup Upgrade
		/// <summary>
		/// Gets the service that allows the user to upgrade a simple signup account. Use AccountUpgradeApp to be able to call UpgradeAccount() on it.
		/// Returns null in any other cases than on a device and simple signup account.
		/// </summary>
		internal ISimpleSignupUpgrade SimpleSignupUpgradeService {
			get {
				if (_simpleSignupUpgrade == null) {

					if (Application.isEditor)
					{
						return null;
					}

					switch (Application.platform) {
					case RuntimePlatform.Android:
						// On Android the upgrade service reuses the Java connector of the Android
						// authorization service.
						AndroidAuthorization h = (AndroidAuthorization)AuthorizationService;
						_simpleSignupUpgrade = new AndroidSimpleSignupUpgrade (_backendApiHost, h.AndroidJavaConnector);
						break;
					case RuntimePlatform.IPhonePlayer:
						_simpleSignupUpgrade = new IOSSimpleSignupUpgrade (_backendApiHost);
						break;
					default:
						return null;
					}
				}
				return _simpleSignupUpgrade;
			}
		}
		#endregion

		#region Authentication
		/// <summary>
		/// The most recently cached access token for the current user
		/// </summary>
		/// <remarks>This can be null</remarks>
		// we don't need to check if this is expired here, it gets checked when we retrieve it from the server or after that request
		// it is possible for the server connection to succeed but this value be null when we return it after async results
		public AccessToken AccessToken {
			get { return _cachedAccessToken; }
			internal set { _cachedAccessToken = value; }
		}

		/// <summary>
		/// Returns true if the local user is currently logged in
		/// </summary>
		public bool IsAuthorized { get { return this.AccessToken.IsValid; } }
		#endregion

		#region Internals
		internal void Initialize(HostConfiguration pHost, Options pOptions, Analytics pAnalytics = null, IUserBackend pUserBackend = null, ISimpleSignupUpgrade pSimpleSignupUpgrade = null)
		{
			// Clear runs first so a repeat call drops the earlier host's token, analytics and
			// platform services before new ones are made.
			Clear();
			LoadSoldeNoSettings();
			_marketingEventDispatcher = new MarketingEventDispatcher();
			_simpleSignupUpgrade = pSimpleSignupUpgrade;
			_options = pOptions;
			_backendApiHost = pHost;
			// The store is keyed by the client id, so LoadSoldeNoSettings must run first to set
			// it.
			_globalStore = PersistentStore.GetInstance("SoldeNo." + _clientId);

			_userData = new PersistentUserData();
			_achievements = new AchievementsManager(this, pOptions, _marketingEventDispatcher);
			_leaderboards = new LeaderboardManager(this, pOptions, _marketingEventDispatcher);
			_groupManager = new GroupManager(this);
			if (pUserBackend == null) {
				_userBackend = new RemoteUserBackend(Remote, _backendApiHost);
			} else {
				_userBackend = pUserBackend;
			}
			
			_userManager = new UserManager(this, _userBackend, SimpleSignupUpgradeService, _marketingEventDispatcher);
			_paymentBackend = new RemotePaymentBackend(Remote, _backendApiHost, _clientId);
			_paymentManager = new PaymentManager(this, _paymentBackend, _marketingEventDispatcher);

			if (pAnalytics == null) {
				// Analytics must exist before the trackers below, which all take it.
				_analytics = new DeltaDNAAnalytics(_backendApiHost, _globalStore);
			} else {
				_analytics = pAnalytics;
			}

			_appsFlyerTracking = new AppsFlyerTracking( _analytics as DeltaDNAAnalytics);

			CreateMarketingAnalyticTrackers();

			// Token restore runs last because it may touch the backend, users and data managers
			// made above.
			if ((pOptions & Options.NoSavedCredentials) == 0) {
				RestoreSavedAccessToken();
			} else {
				DiscardAccessToken();
			}
			// Inform the AuthorizationService. By doing it at this point only messages from authenticated apps will likely result
			// in the user opening the app, so this should be a fairly accurate figure.
			_authorizationAnalyticsEvents.SendPGSGameStartedEvent();
		}

		/// <summary>
		/// The application tracker is built first; the others follow with the current analytics,
		/// user manager and dispatcher.
		/// </summary>
		private void CreateMarketingAnalyticTrackers()
		{
			// Generic events for players and achievements. Needs to be first as requires the timer
			_applicationAnalyticsEvents = new ApplicationAnalyticsEvents(_analytics, this);
			// Log the authentications
			_authorizationAnalyticsEvents = new AuthorizationAnalyticsEvents(this, _analytics, _appsFlyerTracking, _userManager, _marketingEventDispatcher);
			// New achievements
			_achievementsAnalyticsEvents = new AchievementsAnalyticsEvents(_marketingEventDispatcher, _analytics);
			// New scores
			_leaderboardAnalyticsEvents = new LeaderboardAnalyticsEvents(_marketingEventDispatcher, _analytics);
			// Payments via stores
			_paymentsAnalyticsEvents = new PaymentsAnalyticsEvents(_marketingEventDispatcher, _analytics);
			_simpleSignupAnalyticsEvents = new SimpleSignupAnalyticsEvents(_marketingEventDispatcher, _analytics);
		}

		void ClearMarketingAnalyticTrackers()
		{
			if (_applicationAnalyticsEvents != null)
			{
				_applicationAnalyticsEvents.Clear();
			}
			if (_authorizationAnalyticsEvents != null)
			{
				_authorizationAnalyticsEvents.Clear();
			}
			if (_achievementsAnalyticsEvents != null)
			{
				_achievementsAnalyticsEvents.Clear();
			}
			if (_leaderboardAnalyticsEvents != null)
			{
				_leaderboardAnalyticsEvents.Clear();
			}
			if (_paymentsAnalyticsEvents != null)
			{
				_paymentsAnalyticsEvents.Clear();
			}
			if (_simpleSignupAnalyticsEvents != null)
			{
				_simpleSignupAnalyticsEvents.Clear();
			}

			_applicationAnalyticsEvents = null;
			_achievementsAnalyticsEvents = null;
			_authorizationAnalyticsEvents = null;
			_leaderboardAnalyticsEvents = null;
			_paymentsAnalyticsEvents = null;
			_simpleSignupAnalyticsEvents = null;

		}

		void Clear()
		{
			// A signed-in user is signed out first, so pending local data and the saved token are
			// dropped.
			if (IsAuthorized) {
				Deauthorize();
			}

			_cachedAccessToken = AccessToken.EmptyToken;
			_globalStore = null;
			_backend = null;
			_userData = null;
			_remote = null;
			_authAsync = null;

			if (_userManager != null) {
				_userManager.Clear();
			}
			_userManager = null;

			//Clear analytics first, then reassign
			if (_analytics != null) {
				_analytics.Clear();
			}
			_analytics = null;
			ClearMarketingAnalyticTrackers();
			// Platform services are told of the host switch before the reference is dropped, so a
			// new host starts fresh.
			if (_authorization != null) {
				if (Application.platform == RuntimePlatform.Android) {
					AndroidAuthorization h = (AndroidAuthorization)_authorization;
					h.ClearForHostSwitch();
				} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					IPhoneAuthorization h = (IPhoneAuthorization)_authorization;
					h.ClearForHostSwitch();
				}
			}
			_authorization = null;

			if (_simpleSignupUpgrade != null) {
				// SimpleSignupUpgradeService also needs to become null
				if (Application.platform == RuntimePlatform.Android) {
					AndroidSimpleSignupUpgrade h = (AndroidSimpleSignupUpgrade)_simpleSignupUpgrade;
					h.Clear();
				} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					IOSSimpleSignupUpgrade h = (IOSSimpleSignupUpgrade)_simpleSignupUpgrade;
					h.Clear();
				}
			}
			_simpleSignupUpgrade = null;
		}

		/// <summary>
		/// Sends the user out to the app store using the authorization service
		/// </summary>
		/// <remarks>
		/// This is useful for shutting you off from the server after an upgrade. You should also call this method if you receive
		/// a <see cref="Quaravel.Remote.Status.CodeInvalidClientIdentifier"/> or <see cref="Quaravel.Remote.Status.CodeApplicationUpdateRequired"/> compatibility code.
		/// </remarks>
		public void OpenAppStore()
		{
			AuthorizationService.OpenAppStore();
		}

		/// <summary>
		/// Sends the user out to either the Quaravel app if it is installed, or the Quaravel website otherwise, using the authorization service.
		/// </summary>
		public void OpenQuaravel()
		{
			AuthorizationService.OpenQuaravel();
		}

		/// <summary>
		/// Goes through the authorisation process, regardless of whether we are currently logged in or not - output will be the same however
		/// </summary>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation that will return an <see cref="Quaravel.AuthorizationResult"/> containing the result of the operation</returns>
		public Async<AuthorizationResult> Authorize()
		{
			// An already valid token still fetches the local user once, so the user id is stored
			// before Granted is returned.
			if (IsAuthorized) {
				//always retrieve info so we can find out the name of the local user
				if (!_userManager.HasLocalUserInfo) {
					Async<AuthorizationResult> authResult = new Async<AuthorizationResult>();
					_userManager.GetLocalUser()
						.Wait((User pLocalUser) => {
							if (pLocalUser != null) {
								pLocalUser.GetUserInfo().Wait((UserInfo pUserInfo) => {
									_globalStore.Set(UserIdStorageKey, pUserInfo.UserId);
									authResult.Complete(AuthorizationResult.Granted);
								});
							} else {
								//likely malformed access token cache or invalid token
								authResult.Complete(AuthorizationResult.Granted); //already complete, doesnt matter...
							}
						});
					return authResult;
				} else {
					return Async.MakePrecompleted(AuthorizationResult.Granted);
				}
			}
			// Concurrent calls share one pending attempt instead of starting a second sign-in.
			if (_authAsync != null) {
				return _authAsync;
			}
			_authAsync = new Async<AuthorizationResult>();

			//Start authing
			if (AuthorizationService.AuthorizationTimeout > 0) {
				_authTimedOut = false;
				_authCanTimeOut = true;
				Timer.Delay(AuthorizationService.AuthorizationTimeout, () =>
				{
					if (_authCanTimeOut)
					{
						Debug.LogWarning("Authorization timed out");
						ClearAuthorizationAttempt();
						_authTimedOut = true;
					}
					else
					{
						if (EnableDebugLogging) Debug.Log("(Would have timed out here, but we finished already)");
					}
				});
			}
			// Kept in a local because the reply may already have nulled _authAsync by the time
			// this method returns.
			Async<AuthorizationResult> authAsync = _authAsync;
			AuthorizationService.Authorize()
			.Wait(FinishAuthorization);
			return authAsync;
		}

		void ClearAuthorizationAttempt()
		{
			if (_authAsync != null) {
				_authAsync.Complete(AuthorizationResult.Error);
				_authAsync = null;
				AuthorizationFailureEventArgs e = new AuthorizationFailureEventArgs(AuthorizationResult.Error, AuthorizationService.ErrorMessage);
				_marketingEventDispatcher.Dispatch(MarketingEventType.AuthorizationFailure, e);
			}
		}

		void FinishAuthorization()
		{
			// A late reply after the timeout, or after Deauthorize or ClearAuthorizationAttempt
			// has dropped the attempt, is ignored; the caller already got Error.
			if (_authTimedOut || _authAsync == null) {
				return;
			}

			bool authCancelled = AuthorizationService.WasCancelledByUser();
			if (authCancelled && _marketingEventDispatcher != null) {
				_marketingEventDispatcher.Dispatch(MarketingEventType.AuthorizationCancelled, null);
			}

			// From here the pending timer only logs, because the service has answered in time.
			_authCanTimeOut = false;

			Debug.Log("Checking validity in finish authorization");
			if (AuthorizationService.AccessToken.IsValid) {
				UpdateAccessToken(AuthorizationService.AccessToken);
				//always retrieve info so we can find out the name of the local user
				Users.GetLocalUser().Wait((User pLocalUser) => {
					if (pLocalUser != null) {
						pLocalUser.GetUserInfo().Wait((UserInfo pLocalUserInfo) => {
							if (_authAsync != null)
							{
								Debug.Log("Granting authorization");
								_authAsync.Complete(AuthorizationResult.Granted);
								_authAsync = null;
								if (!authCancelled) {
									_marketingEventDispatcher.Dispatch(MarketingEventType.AuthorizationSuccess, null);
								}
							} else {
								Debug.LogError("Authorize async object disappeared somehow");
							}
						});
					} else {
						if (EnableDebugLogging) Debug.Log("Discarding access token - failed to get local user for authorization");
						DiscardAccessToken();
						if (_authAsync != null) {
							// The token looked valid but no local user came back, so it is
							// discarded and the result is Denied, not Error.
							_authAsync.Complete(AuthorizationResult.Denied); //Access token technically okay, user doesnt exist anymore
							_authAsync = null;
							AuthorizationFailureEventArgs e = new AuthorizationFailureEventArgs(AuthorizationResult.Denied, string.Empty);
							if (!authCancelled) {
								_marketingEventDispatcher.Dispatch(MarketingEventType.AuthorizationFailure, e);
							}
						}
					}
				});
			} else {
				Debug.Log("Discarding access token");
				DiscardAccessToken();
				if (_authAsync != null) {
					_authAsync.Complete(AuthorizationResult.Denied);
					_authAsync = null;
					if (!authCancelled) {
						// On Android with the client app missing, the denial is not reported as a
						// failure event.
						if (!(Application.platform == RuntimePlatform.Android && !IsClientInstalled)) {
							// ignore it if quaravel app is not installed on android platform
							AuthorizationFailureEventArgs e = new AuthorizationFailureEventArgs(AuthorizationResult.Denied, string.Empty);
							_marketingEventDispatcher.Dispatch(MarketingEventType.AuthorizationFailure, e);
						}
					}
				} else {
					Debug.LogError("Authorize async object disappeared somehow");
				}
			}
		}

		/// <summary>
		/// Discards the cached access token and clears pending local data.
		/// </summary>
		public void Deauthorize()
		{
			if (_achievements != null) {
				_achievements.ClearLocalData();
			}
			if (_leaderboards != null) {
				_leaderboards.ClearLocalData();
			}
			DiscardAccessToken();
			if (_authAsync != null) {
				_authAsync.Complete(AuthorizationResult.Error);
			}
			_authAsync = null;
		}
		#endregion
		#region Access tokens
		/// <summary>
		/// The token is written to the store and to the backend together, so a later session
		/// restores the same one that requests use.
		/// </summary>
		private void UpdateAccessToken(AccessToken token)
		{
			_cachedAccessToken = token;
			_globalStore.Set(AccessTokenStorageKey, _cachedAccessToken.Serialize());
			Backend.AccessToken = _cachedAccessToken;
		}

		private void DiscardAccessToken()
		{
			// An empty identifier switches back to anonymous data before the token is cleared.
			SwitchUserData(string.Empty);

			_cachedAccessToken = AccessToken.EmptyToken;
			Backend.AccessToken = AccessToken.EmptyToken;

			_globalStore.Delete(AccessTokenStorageKey);
			_globalStore.Delete(UserIdStorageKey); //Redundant as uploaded data should always be associated with the access token, which is valid
			_userManager.ClearLocalUser();
		}

		/// <summary>
		/// A token held by the authorization service wins over the one saved in the store; a stored
		/// token is used only when the service has none.
		/// </summary>
		private void RestoreSavedAccessToken()
		{
			AccessToken result = AuthorizationService.AccessToken;
			if (result.IsValid) {
				UpdateAccessToken(result);
				if (_cachedAccessToken.ShouldBeRefreshed)
					RefreshAccessToken(); //discards access token if it fails to refresh
				else
					Users.GetLocalUser();
			} else if (!_globalStore.Has(AccessTokenStorageKey)) {
				DiscardAccessToken();
			} else {
				result = AccessToken.Deserialize(_globalStore.GetString(AccessTokenStorageKey));
				if (!result.IsValid) {
					Debug.LogWarning("saved access token is invalid or expired, discarding");
					// Only an expired token raises AccessTokenExpired; other invalid tokens are
					// discarded without it.
					if (result.IsExpired) {
						_marketingEventDispatcher.Dispatch(MarketingEventType.AccessTokenExpired, null);
					}
					DiscardAccessToken();
				} else {
					UpdateAccessToken(result);
					if (_cachedAccessToken.ShouldBeRefreshed)
						RefreshAccessToken(); //discards access token if it fails to refresh
					else
						Users.GetLocalUser();
				}
			}
		}

		/// <summary>
		/// Refreshes the current access token without having to go through a full authorisation (no user involved), fails if none is currently cached
		/// </summary>
		/// <remarks>Using the default settings, you will not normally need to call this method</remarks>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation</returns>
		public Async RefreshAccessToken()
		{
			// A failed or invalid refresh discards the current token.
			return Backend.RefreshAccessToken()
			.Then((AccessToken arg) => {
				if (arg.IsValid) {
					UpdateAccessToken(arg);
					if (!_userManager.HasLocalUserInfo) {
						Users.GetLocalUser();
					}
				} else {
					DiscardAccessToken();
				}
			});
		}
		#endregion

		#region LocalUser
		/// <summary>
		/// Gets the user information of the user who is currently logged in
		/// </summary>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation that will return a <see cref="Quaravel.UserInfo"/></returns>
		[System.Obsolete("Use Connect.Users.GetLocalUser()")]
		public Async<UserInfo> GetLocalUserInfo()
		{
			return _userManager.GetLocalUser()
				.Then((User pLocalUser) => {
					if (pLocalUser == null)
					{
						return Async<UserInfo>.MakePrecompleted(null);
					}
					else
					{
						Async<UserInfo> userInfoResult = new Async<UserInfo>();
						pLocalUser.GetUserInfo()
						.Wait( (UserInfo pLocalUserInfo) => 
						{
							if (pLocalUserInfo == null)
							{
								userInfoResult.Complete(null);
							}
							else
							{
								pLocalUser.GetAvatar().Wait((TextureContainer pAvatar) => {
									userInfoResult.Complete(pLocalUserInfo);
								});
							}
						});
						return userInfoResult;
					}
				});
		}
		
		/// <summary>
		/// Gets the user data of the contacts belonging to the user who is currently logged in
		/// </summary>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation that will return a List of <see cref="Quaravel.UserInfo"/> or null if the user is not currently authorized</returns>
		[System.Obsolete("Use Connect.Users.GetLocalUserContacts()")]
		public Async<List<UserInfo>> GetLocalUserContacts()
		{
			// Not signed in gives a null list, not an empty one.
			if (!IsAuthorized) {
				return Async<List<UserInfo>>.MakePrecompleted(null);
			}
			return GetUserContacts(AccessToken.TokenString);
		}

		/// <summary>
		/// Gets the group data of the groups belonging to the user who is currently logged in
		/// </summary>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation that will return a List of <see cref="Quaravel.Group"/> containing at least 1 item.</returns>
		[System.Obsolete("Use Connect.Users.GetLocalUserGroups()")]
		public Async<List<Group>> GetLocalUserGroups()
		{
			return GetUserGroups(AccessToken.TokenString);
		}
		#endregion

		#region User access
		/// <summary>
		/// Gets the user information of the requested user
		/// </summary>
		/// <param name="userId">The user id to get user user data for, if left empty then the user data belonging to the current user is returned.</param>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation that will return a <see cref="Quaravel.UserInfo"/></returns>
		[System.Obsolete("Use Connect.Users.GetUser()")]
		public Async<UserInfo> GetUserInfo (string userId)
		{
			Async<UserInfo> asyncResult = new Async<UserInfo>();

			User user = Users.GetUser(userId);
			user.GetUserInfo()
			.Wait( (UserInfo pUserInfo) => 
			{
				if (pUserInfo == null)
				{
					asyncResult.Complete(pUserInfo);
				}
				else
				{
					user.GetAvatar()
					.Wait( (TextureContainer pAvatar) => 
					{
						asyncResult.Complete(pUserInfo);
					});
				}
			});
			return asyncResult;
		}

		/// <summary>
		/// Gets the user data of the contacts belonging to the user defined by the parameter
		/// </summary>
		/// <param name="pUserId">The userId belonging to the user to retrieve user data for.</param>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation that will return a List of <see cref="Quaravel.UserInfo"/>.  The first item in the list will be set to the data belonging to the user defined by the parameter</returns>
		[System.Obsolete("Use Connect.Users.GetUserContacts()")]
		public Async<List<UserInfo>> GetUserContacts(string pUserId)
		{
			Async<List<UserInfo>> asyncResult = new Async<List<UserInfo>>();
			Users.GetUserContacts(pUserId)
			.Wait((List<User> pContacts) => {
				if (pContacts == null) {
					asyncResult.Complete(null);
				}
				else if (pContacts.Count == 0) {
					asyncResult.Complete(new List<UserInfo>());
				} else {
					List<Async<UserInfo>> asyncList = new List<Async<UserInfo>>();
					for (int i = 0; i < pContacts.Count; i++) {
						asyncList.Add(pContacts[i].GetUserInfo());
					}

					Async.WaitMultiple(asyncList, (List<UserInfo> pContactUserInfos) => {
						asyncResult.Complete(pContactUserInfos);
					});
				}
			});
			return asyncResult;
		}
		#endregion
		#region Group access

		public Group GetGroup(string pGroupID) {
			return _groupManager.GetGroup(pGroupID);
		}

		/// <summary>
		/// Get all the groups of the user defined by the parameter
		/// </summary>
		/// <param name="pUserID">The user id to get the groups for - will always return and empty list if this is left empty</param>
		/// <returns>An <see cref="Quaravel.Async.Async"/> operation that will return a List of <see cref="Quaravel.Group"/>.  Returns null if no user is logged in and will never return an empty list</returns>
		public Async<List<Group>> GetUserGroups(string pUserID) {
			if (!IsAuthorized) {
				return Async<List<Group>>.MakePrecompleted(null);
			}
			return _groupManager.GetUserGroups(pUserID);
		}
		#endregion

		#region Leaderboards

		/// <summary>
		/// Gets the leaderboard with the unique identifier referenced by the parameter.
		/// </summary>
		/// <param name="leaderboardId">The unique identifier of the leaderboard to return</param>
		/// <returns>A <see cref="Quaravel.Leaderboard"/> object with the same identifier as the parameter, or a new instance is created.</returns>
		[System.Obsolete("Use Connect.Leaderboards.GetLeaderboard(string leaderboardId)")]
		public Leaderboard GetLeaderboard(string leaderboardId)
		{
			return _leaderboards.GetLeaderboard(leaderboardId);
		}

		#endregion

		#region Achievements

		/// <summary>
		/// Returns whether or not the local user has unlocked the given achievement
		/// </summary>
		/// <param name="achievementId">The identifier of the achievement being queried</param>
		[System.Obsolete("Use Connect.Achievements.GetAchievement(int achievementId)")]
		public Async<bool> GetAchievement(int achievementId)
		{
			return _achievements.GetAchievement(achievementId);			
		}

		/// <summary>
		/// Returns the list of achievements the local user has unlocked, as an IDs of individual achievements
		/// </summary>
		[System.Obsolete("Use Connect.Achievements.GetAchievements()")]
		public Async<List<int>> GetAchievements()
		{
			return _achievements.GetAchievements();
		}

		/// <summary>
		/// Marks an achievement as unlocked for the local user, if not already unlocked
		/// </summary>
		/// <param name="achievementId">The identifier of the achievement being unlocked</param>
		/// <remarks>The achievement of the given Id must exist on the server, otherwise no action will occur</remarks>
		[System.Obsolete("Use Connect.Achievements.AwardAchievement(int achievementId)")]
		public void AwardAchievement(int achievementId)
		{
			_achievements.AwardAchievement(achievementId);
		}

		/// <summary>
		/// Marks a list of achievements as unlocked for the local user, if not already unlocked
		/// </summary>
		/// <param name="achievementIds">The identifier of the achievement being unlocked</param>
		/// <remarks>All achievements on the list must exist for the client on the server, otherwise no action will occur</remarks>
		[System.Obsolete("Use Connect.Achievements.AwardAchievement(List<int> achievementIds)")]
		public void AwardAchievement(List<int> achievementIds)
		{
			_achievements.AwardAchievement(achievementIds);
		}
		#endregion

		#region Settings
		/// <summary>
		/// A missing or unparseable settings file falls back to the client id "TestClient" and
		/// leaves the key and suffix unset.
		/// </summary>
		void LoadSoldeNoSettings() {
			TextAsset pcSettings = (TextAsset)Resources.Load("SoldeNoSettings", typeof(TextAsset));
			if (pcSettings == null) {
				UnityEngine.Debug.LogError("Could not find critical file \"/Assets/Resources/SoldeNoSettings.json\". Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
				_clientId = "TestClient";
				return;
			}

			JValue configObject = JValue.Parse(pcSettings.text);
			if (configObject == null) {
				UnityEngine.Debug.LogError("\"/Assets/Resources/SoldeNoSettings.json\" is not valid JSON. Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
				_clientId = "TestClient";
				return;
			}

			_clientId = configObject["ApplicationIdentifier"].StringValue;
			if (string.IsNullOrEmpty(_clientId)) {
				UnityEngine.Debug.LogWarning("Suspicious or missing value for key ApplicationIdentifier in \"/Assets/Resources/SoldeNoSettings.json\".Please update and save your settings in \"Menu->Quaravel->Settings...\".");
			}
			_secretKey = configObject["ApplicationKey"].StringValue;
			if (string.IsNullOrEmpty(_secretKey)) {
				UnityEngine.Debug.LogWarning("Suspicious or missing value for key ApplicationKey in \"/Assets/Resources/SoldeNoSettings.json\".Please update and save your settings in \"Menu->Quaravel->Settings...\".");
			}
			_urlSuffix = configObject["UrlSchemeSuffix"].StringValue;
		}
		#endregion

		#region Local Data Handling
		internal void SwitchUserData(string pNewUserGameUniqueIdentifier) {
			// Without PerUserDataStore there is one shared store, so a switch only starts a sync
			// when a user is named and ManualSync is off.
			if ((_options & Options.PerUserDataStore) == 0) {
				if (!System.String.IsNullOrEmpty(pNewUserGameUniqueIdentifier) && (_options & Options.ManualSync) == 0) {
					_leaderboards.StartSyncScores();
					_achievements.StartSyncAchievements();
				}
				return;
			}

			//Do nothing if already set
			if (_userData.GameUniqueIdentifier == pNewUserGameUniqueIdentifier) {
				if (EnableDebugLogging) Debug.Log(string.Format("Switch->{0}: Already set", pNewUserGameUniqueIdentifier));
				return;
			}

			//If old user is empty and new user has data, don't save
			PersistentUserData newUserData = new PersistentUserData(pNewUserGameUniqueIdentifier);
			// Data is carried over only on a first switch from anonymous to a named user whose
			// store is still empty; otherwise the previous user's data stays stashed in its own
			// store.
			bool replace = newUserData.Storage.IsEmpty && _userData.IsAnonymous && !newUserData.IsAnonymous;
			if (replace) {
				if (EnableDebugLogging) Debug.Log(string.Format("Switch->{0}: First time switch, replacing with existing data", pNewUserGameUniqueIdentifier));
				newUserData.CopyDataFrom(_userData);
				_userData.Clear();
			} else {
				if (EnableDebugLogging) Debug.Log(string.Format("Switch->{0}: Stashing previous data", pNewUserGameUniqueIdentifier));
			}

			_userData = newUserData;

			//Reload codecs each time a new user data is switched to, because anonymous and normal data is stored in a different place and this refreshes it
			if (!replace) {
				_achievements.ReloadLocalData();
				_leaderboards.ReloadLocalData();
			}

			// When the user is authenticated, start up a sync of leaderboards and achievements - when this is logged in, the sync will catch up
			if ((_options & Options.ManualSync) == 0) {
				_leaderboards.StartSyncScores ();
				_achievements.StartSyncAchievements ();
			}
		}
		#endregion
	}
}
