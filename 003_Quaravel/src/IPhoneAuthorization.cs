using System;
using System.Runtime.InteropServices;
using Quaravel;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Authorisation service backend for iPhone.
	/// </summary>
	public class IPhoneAuthorization : IAuthorizationService
	{
		private Async _authAsync;
		private AccessToken _authToken;
		private string _errorMessage;
		private bool _cancelled;
		private string _clientId;
		private string _urlSuffix;
		private HostConfiguration _hostConfiguration;
		/// <summary>
		/// Static so it outlives the instance that is discarded on a host switch. The next instance
		/// skips the pending native result once, then clears the flag.
		/// </summary>
		private static bool _disregardLastResult;
		
		// from native soldeno.mm
		
		[DllImport("__Internal")]
		private static extern void soldeNoInitialize(string unityHandler, string apiHost, string scheme, int port);
		
		[DllImport("__Internal")]
		private static extern bool soldeNoIsInstalled();
		
		[DllImport("__Internal")]
		private static extern bool soldeNoOpenQuaravel();
		
		[DllImport("__Internal")]
		private static extern void soldeNoAuthorizeAppSwitch();
		
		[DllImport("__Internal")]
		private static extern void soldeNoAuthorizeWebLogin(string urlPath, string queryParameters);
		
		[DllImport("__Internal")]
		private static extern void soldeNoShowInAppStore();
		
		[DllImport("__Internal")]
		private static extern IntPtr soldeNoGetLastResult();
		
		
		public IPhoneAuthorization(HostConfiguration pHost, string pClientId, string pUrlSuffix)
		{
			_clientId = pClientId;
			_urlSuffix = pUrlSuffix;
			
			Initialize(pHost);
		}
		
		/// <summary>
		/// Shared by all instances, so each instance subscribes to and unsubscribes from the same
		/// handler.
		/// </summary>
		private static IPhoneMessageHandler _msgHandler = null;
		/// <summary>
		/// Returns the current IPhoneMessageHandler object. 
		/// </summary>
		private static IPhoneMessageHandler GetMessageHandler()
		{
			if (_msgHandler == null)
			{
				_msgHandler = GameObjectManager.Get<IPhoneMessageHandler>();
			}
			
			return _msgHandler;
		}

		private void Initialize(HostConfiguration pHost)
		{
			_hostConfiguration = pHost;
			
			// The native calls exist only in the iOS player. Elsewhere nothing is wired up and
			// AccessToken stays empty.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				IPhoneMessageHandler handler = GetMessageHandler();
				
				handler.AuthSucceeded += HandleAuthSucceeded;
				handler.AuthFailed += HandleAuthFailed;
				handler.AuthCancelled += HandleAuthCancelled;
				
				// The handler's GameObject name is passed so the native side can send its
				// callbacks to that object.
				soldeNoInitialize(handler.gameObject.name,
					pHost.Host, pHost.UriScheme, pHost.Port);
	
				if (!_disregardLastResult)
				{
					//try to fetch an authtoken that may have been left there.
					string lastResult = Marshal.PtrToStringAuto(soldeNoGetLastResult());
				
					if (lastResult != null)
					{
						//immediately fetch the result.
						HandleAuthSucceeded(lastResult);
					}
				}
				
				_disregardLastResult = false;
			}
		}

		// Makes the service disregard the last result if it's called after a switch in hosts occurs.
		internal void ClearForHostSwitch()
		{
			// After unsubscribing, this instance no longer reacts to native results.
			if (_msgHandler != null)
			{
				_msgHandler.AuthSucceeded -= HandleAuthSucceeded;
				_msgHandler.AuthFailed -= HandleAuthFailed;
				_msgHandler.AuthCancelled -= HandleAuthCancelled;
			}
			
			_authAsync = null;
			_authToken = AccessToken.EmptyToken;
			_disregardLastResult = true;
		}
        
		private void HandleAuthCancelled(string message)
		{
			if (Connect.EnableDebugLogging) Debug.Log("Auth cancelled: " + message);
			
			_cancelled = true;
			_errorMessage = message;
			
			if (_authAsync != null)
			{
				_authAsync.Complete();
				_authAsync = null;
			}
		}

		private void HandleAuthSucceeded(string authToken)
		{
			// If the string fails to parse, the previous token is kept and the pending task still
			// completes, so callers must check AccessToken.
			JValue authTokenJvalue = JValue.Parse(authToken);
			if (authTokenJvalue == null)
			{
				Debug.LogError("could not decode auth token");
			}
			else
			{
				_authToken = new AccessToken(authTokenJvalue);
				if (Connect.EnableDebugLogging) Debug.Log("got auth token: " + _authToken);
			}
			
			if (_authAsync != null)
			{
				_authAsync.Complete();
				_authAsync = null;
			}
		}
		
		private void HandleAuthFailed(string message)
		{
			if (Connect.EnableDebugLogging) Debug.Log("Failed to auth: " + message);
			
			_errorMessage = message;
			
			if (_authAsync != null)
			{
				_authAsync.Complete();
				_authAsync = null;
			}
		}

		/// <summary>
		/// Returns if the SoldeNo app is installed.
		/// </summary>
		public bool IsClientInstalled
		{
			get
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					return soldeNoIsInstalled();
				}

				return false;
			}
		}
		
		/// <summary>
		/// Opens the AppStore (on iOS) for download of SoldeNo, if the iOS client was detected to not have been installed.
		/// </summary>
		public void OpenAppStore()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				soldeNoShowInAppStore();
			}
		}
		
		/// <summary>
		/// Switches to the Quaravel app on your device, if it's installed.
		/// </summary>
		public void OpenQuaravel()
		{
			soldeNoOpenQuaravel();
		}

		/// <summary>
		/// Returns the AccessToken that was issued.
		/// </summary>
		public AccessToken AccessToken
		{ get {
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					return _authToken;
				}
				
				return AccessToken.EmptyToken;
			}
		}
		
		/// <summary>
		/// Returns any of the resulting error strings. Guaranteed to be null if the login succeeded.
		/// </summary>
		public string ErrorMessage
		{
			get
			{
				return _errorMessage;
			}
		}
		
		/// <summary>
		/// If the user pressed cancel during the login process, this will return true.
		/// </summary>
		public bool WasCancelledByUser()
		{
			return _cancelled;
		}
		
		/// <summary>
		/// See Also: IAuthorizationService.AuthorizationTimeout
		/// </summary>
		public float AuthorizationTimeout
		{
			get
			{
				if (IsClientInstalled)
				{
					// Wait for a maximum of 8 seconds if forced to open the Connect App (user should only take one step)
					return 8;
				}
				else
				{
					// otherwise we want to let the user wait as long as they want
					return -1;
				}
			}
		}
		
		/// <summary>
		/// Performs the authorization, using whatever is on the iPhone and will return you an auth token for your game app.
		/// It will first attempt to switch to the Connect app, and, if that fails for any reason, it will attempt to let 
		/// you sign in through webview.
		/// 
		/// Warning: The webview signin mechanism is mostly unsupported for now. You should open the app store to crosspromote the SoldeNo app.
		/// 
		/// </summary>
		/// <returns>
		/// The task of the resulting authorization attempt
		/// </returns>
		public Async Authorize()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				_cancelled = false;
				_errorMessage = null;
				
				// The token is cleared before starting, so an attempt that ends without success
				// leaves an empty token.
				_authToken = AccessToken.EmptyToken;
				
				// A pending task is reused, so overlapping Authorize calls share one completion.
				if (_authAsync == null)
				{
					_authAsync = new Async();
				}
				
				if (soldeNoIsInstalled())
				{
					soldeNoAuthorizeAppSwitch();
				}
				else
				{
					soldeNoAuthorizeWebLogin(_hostConfiguration.PathConfiguration.SimpleSignupPath,
						_hostConfiguration.PathConfiguration.GenerateSimpleSignupQueryParameters(_clientId, _urlSuffix));
				}
				
				return _authAsync;
			}
			
			return Async.MakePrecompleted();
		}
	}
}
