using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Handles authorization through the Quaravel Android app.
	/// </summary>
	public class AndroidAuthorization : IAuthorizationService
	{
		/// <summary>
		/// Creates a new AndroidAuthorization instance.
		/// </summary>
		/// <param name="pClientId">The client ID matching the app for which authorization is desired.</param>
		public AndroidAuthorization(string pClientId)
		{
			// Outside Android, Initialize does nothing. The instance keeps no client id or host,
			// and every call becomes a no-op or an error log.
			Initialize(pClientId, HostConfiguration.ProductionHost);
		}

		/// <summary>
		/// Creates a new AndroidAuthorization instance with the specific host configuration provided.
		/// </summary>
		/// <param name="pClientId">Client ID.</param>
		/// <param name="pHost">Host configuration for authorization, registration, and connection.</param>
		public AndroidAuthorization(string pClientId, HostConfiguration pHost)
		{
			Initialize(pClientId, pHost);
		}

		/// <summary>
		/// Gets or creates the singleton instance of our Android Java connector.
		/// This manages communication to the underlying Java classes.
		/// </summary>
		/// <returns>The connector.</returns>
		private static object GetConnector()
		{
			// The connector is static and shared by all instances. On platforms other than Android
			// it stays null.
			if (_connector == null)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					_connector = AndroidReflection.GetAndroidInstance("com.quaravel.unityconnect.SoldeNoUnity");
				}
			}
			return _connector;
		}

		/// <summary>
		/// Gets or creates the singleton instance of our Android message handler.
		/// This manages messages received from the Java classes.
		/// </summary>
		/// <returns>The message handler.</returns>
		private static AndroidMessageHandler GetMessageHandler()
		{
			if (_msgHandler == null)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					// The handler is also static. Each Initialize adds this instance's handlers to
					// it, so several instances all receive the same callbacks.
					_msgHandler = GameObjectManager.Get<AndroidMessageHandler>();
				}
			}
			return _msgHandler;
		}

		/// <summary>
		/// Initializes our Android connector.
		/// </summary>
		/// <param name="pClientId">Client ID.</param>
		/// <param name="pHost">Host configuration.</param>
		private void Initialize(string pClientId, HostConfiguration pHost)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				_clientId = pClientId;
				_hostConfiguration = pHost;

				var messageHandler = GetMessageHandler();
				// Set up our message delegates
				messageHandler.AuthSucceeded += HandleAuthSucceeded;
				messageHandler.AuthFailed += HandleAuthFailed;
				messageHandler.AuthCancelled += HandleAuthCancelled;

				// The Java side sends results back to the handler by its GameObject name, so the
				// name has to be passed before any authorize call.
				AndroidReflection.CallStatic(GetConnector(), "initialize", messageHandler.gameObject.name, pHost.Host, pHost.UriScheme, pHost.Port);
			}
		}

		/// <summary>
		/// Clears relevant instance state in preparation to switch hosts.
		/// </summary>
		internal void ClearForHostSwitch()
		{
			// Clear auth so that re-auth will be required.
			if (_msgHandler != null)
			{
				// Only this instance's delegates are removed. The static handler and connector are
				// kept for reuse after the switch.
				_msgHandler.AuthSucceeded -= HandleAuthSucceeded;
				_msgHandler.AuthFailed -= HandleAuthFailed;
				_msgHandler.AuthCancelled -= HandleAuthCancelled;
			}
			_authToken = AccessToken.EmptyToken;
			_cancelled = false;
			_authAsync = null;
		}

		/// <summary>
		/// Handles the authorization succeeded event.
		/// </summary>
		/// <param name="authToken">Auth token as a string.</param>
		private void HandleAuthSucceeded(string authToken)
		{
			JValue json = JValue.Parse(authToken);
			if (json == null)
			{
				Debug.LogError("could not decode auth token");
			}
			else
			{
				// A token that fails to parse leaves _authToken as the empty token set in
				// Authorize, while the operation still completes.
				_authToken = new AccessToken(json);
			}
			// Success, failure and cancel all complete the same operation. Callers tell them apart
			// through AccessToken, ErrorMessage and WasCancelledByUser.
			if (_authAsync != null)
			{
				_authAsync.Complete();
				// Setting this to null means a callback arriving late or twice is ignored after
				// the first one.
				_authAsync = null;
			}
		}

		/// <summary>
		/// Handles the authorization failed event.
		/// </summary>
		/// <param name="message">Message.</param>
		private void HandleAuthFailed(string message)
		{
			Debug.LogError("Failed to authorize: " + message);
			_errorMessage = message;
			if (_authAsync != null)
			{
				_authAsync.Complete();
				_authAsync = null;
			}
		}

		/// <summary>
		/// Handles the authorization cancelled event.
		/// </summary>
		/// <param name="message">Message from the handler.</param>
		private void HandleAuthCancelled(string message)
		{
			if (Connect.EnableDebugLogging)
			{
				Debug.Log("Auth cancelled: " + message);
			}
			_cancelled = true;
			_errorMessage = message;
			if (_authAsync != null)
			{
				_authAsync.Complete();
				_authAsync = null;
			}
		}

		/// <summary>
		/// Get an object representing the Java interface, that can be passed to AndroidReflection.
		/// </summary>
		internal object AndroidJavaConnector
		{
			get { return GetConnector(); }
		}

		/// <summary>
		/// Gets a value indicating whether the Quaravel app is installed.
		/// </summary>
		public bool IsClientInstalled
		{
			get
			{
				bool isInstalled = false;
				if (Application.platform == RuntimePlatform.Android)
				{
					isInstalled = AndroidReflection.CallStatic<bool>(GetConnector(), "isClientInstalled");
				}
				return isInstalled;
			}
		}

		/// <summary>
		/// Opens the Android Play Store to the Quaravel app page.
		/// </summary>
		public void OpenAppStore()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidReflection.CallStatic(GetConnector(), "openAppStore");
			}
		}

		/// <summary>
		/// Gets the authorization token.
		/// </summary>
		public AccessToken AccessToken
		{
			get { return _authToken; }
		}

		/// <summary>
		/// Gets the preferred timeout value for this authorization provider.
		/// The preferred timeout is only applicable if the Quaravel client is installed.
		/// Value of -1 indicates default timeout.
		/// </summary>
		public float AuthorizationTimeout
		{
			get
			{
				// This uses 8 seconds when switching to the app, and -1 for the default when the
				// web login is used.
				return IsClientInstalled ? 8f : -1f;
			}
		}

		/// <summary>
		/// Gets the error message, if authorization fails.
		/// </summary>
		public string ErrorMessage
		{
			get { return _errorMessage; }
		}

		/// <summary>
		/// Determines whether the authorization process was cancelled by the user.
		/// </summary>
		public bool WasCancelledByUser()
		{
			return _cancelled;
		}

		/// <summary>
		/// Attempts to authorize through either the installed Quaravel app (app switching),
		/// or through the web login if the Quaravel app is not installed.
		/// </summary>
		public Async Authorize()
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				Debug.LogError("unsupported runtime platform; expected android");
				return Async.MakePrecompleted();
			}

			_cancelled = false;
			_errorMessage = null;

			object connector = GetConnector();
			if (connector == null)
			{
				Debug.LogError("failed to get java connector");
				return Async.MakePrecompleted();
			}

			// The token is reset before starting, so an old token is never reported for this
			// attempt.
			_authToken = AccessToken.EmptyToken;
			// A call made while an attempt is still pending returns the same operation and starts
			// another authorize flow on the Java side.
			if (_authAsync == null)
			{
				_authAsync = new Async();
			}

			if (IsClientInstalled)
			{
				AuthorizeWithAppSwitch();
			}
			else
			{
				AuthorizeWithWebLogin();
			}

			return _authAsync;
		}

		/// <summary>
		/// Authorizes using the Quaravel client app (app switching).
		/// </summary>
		private void AuthorizeWithAppSwitch()
		{
			var connector = GetConnector();
			AndroidReflection.CallStatic(connector, "authorizeAppSwitch", _clientId);
		}

		/// <summary>
		/// Authorizes through the web login process.
		/// </summary>
		private void AuthorizeWithWebLogin()
		{
			var connector = GetConnector();
			AndroidReflection.CallStatic(connector, "authorizeWebLogin",
				_hostConfiguration.PathConfiguration.SimpleSignupPath,
				_hostConfiguration.PathConfiguration.GenerateWebLoginQueryParameters(_clientId, null));
		}

		/// <summary>
		/// Opens the Quaravel app, if it is installed.
		/// </summary>
		public void OpenQuaravel()
		{
			AndroidReflection.CallStatic(GetConnector(), "openQuaravel");
		}

		/// <summary>
		/// The instance of our Android Java connector that manages calls to Java methods.
		/// </summary>
		private static object _connector;

		/// <summary>
		/// The instance of our Android message handler that manages messages received from our Java connector.
		/// </summary>
		private static AndroidMessageHandler _msgHandler;

		/// <summary>
		/// Token access asynchronous operation. This completes when the token is given to this class.
		/// </summary>
		private Async _authAsync;

		/// <summary>
		/// The previously issued access token, if any.
		/// </summary>
		private AccessToken _authToken;

		/// <summary>
		/// The error message, if authentication failed.
		/// </summary>
		private string _errorMessage;

		/// <summary>
		/// The client identifier, used for authentication.
		/// </summary>
		private string _clientId;

		/// <summary>
		/// Indicates authorization was cancelled.
		/// </summary>
		private bool _cancelled;

		/// <summary>
		/// The configuration used to determine servers for authentication and registration.
		/// </summary>
		private HostConfiguration _hostConfiguration;
	}
}
