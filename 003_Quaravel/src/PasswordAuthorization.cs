using System.Collections.Generic;
using Quaravel;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// An authentication service for Quaravel accounts using username and password.
	/// This class may be used on both standalone and iPhone client and is useful
	/// for platforms where external authentication services are not available.
	/// </summary>
	public class PasswordAuthorization : IAuthorizationService
	{
		protected string	   	_clientId;
		protected AccessToken 	_token;
		
		private string			_username;
		private string			_passwordHash;
		private string       	_errorMessage;
		
		
		private HostConfiguration _authHost;
		
		public PasswordAuthorization(HostConfiguration authHost, string clientId)
		{
			_authHost = authHost;
			_clientId = clientId;
		}
		
		/// <summary>
		/// Sets the credentials for authorization.
		/// </summary>
		/// <param name="username">A Quaravel username.</param>
		/// <param name="password">A cleartext representation of the password.</param>
		public void SetCredentials(string username, string password)
		{
			if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
			{
				Debug.LogError("You must provide a username/password");
				// Invalid input also wipes earlier credentials, so Authorize refuses until valid
				// ones are set.
				_username = string.Empty;
				_passwordHash = string.Empty;
			}
			else
			{
				// Only the MD5 hash is kept. It is later sent as the "md5" parameter.
				SetPrehashedCredentials(username,
					Crypto.MD5(password));
			}
		}
	
		/// <summary>
		/// Sets the credentials for authorization.
		/// </summary>
		/// <param name="username">A Quaravel username.</param>
		/// <param name="passwordHash">
		/// The MD5 hash of the password, if you already have it.
		/// </param>
        public void SetPrehashedCredentials(string username, string passwordHash)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(passwordHash))
            {
                Debug.LogError("You must provide a username/password");
                _username = string.Empty;
                _passwordHash = string.Empty;
            }
            else
            {
                _username = username;
                _passwordHash = passwordHash;
            }
        }
		
		/// <summary>
		/// Gets a value indicating whether this client is installed.
		/// Since no external service is used, this will always
		/// return true.
		/// </summary>
		/// <value>
		/// <c>true</c> as this client is always installed.
		/// </value>
		public bool IsClientInstalled
		{
			get { return true; }
		}
		
		/// <summary>
		/// On platforms like iPhone, this will open the Soldeno app URL
		/// on your device (using the App Store.
		/// With password authentication, it will do nothing.
		/// </summary>
		public virtual void OpenAppStore()
		{
			// nothing to do for PasswordAuthorization
		}
		
		/// <summary>
		/// Switches to the Quaravel app on your device, if it's installed.
		/// With password authentication, this will do nothing.
		/// </summary>
		public void OpenQuaravel() {
			// nothing to do for PasswordAuthorization
		}
		
		/// <summary>
		/// The access token for Quaravel, if it was successfully
		/// authorized.
		/// </summary>
		public AccessToken AccessToken
		{ get { return _token;}
		}
		
		/// <summary>
		/// Gets the authorization timeout.
		/// If unspecified, the timeout will be 8 seconds
		/// </summary>
		/// <value>
		/// The time in seconds.
		/// </value>
		public virtual float AuthorizationTimeout
		{
			get { return 8.0f; }
		}

		/// <summary>
		/// Gets any error message that was returned, null otherwise.
		/// </summary>
		public string ErrorMessage
		{
			get { return _errorMessage; }
		}

		/// <summary>
		/// Determines whether this authorization service was cancelled by the user
		/// rather than failing. Starting with empty credentials will not raise this.
		/// </summary>
		/// <returns>
		/// <c>true</c> if was cancelled by the user; otherwise, <c>false</c>.
		/// </returns>
		public bool WasCancelledByUser()
		{
			return false;
		}
		
		/// <summary>
		/// See also: IAuthorizationService.Authorize
		/// </summary>
		/// <returns>
		/// A task completing once the token request has finished.
		/// </returns>
		public virtual Async Authorize()
		{
			// Without credentials the task completes at once, and the token and ErrorMessage are
			// left unchanged.
			if (string.IsNullOrEmpty(_username) || string.IsNullOrEmpty(_passwordHash))
			{
				Debug.LogError("You must provide a username/password");
				return Async.MakePrecompleted();
			}
			
			// Cleared first, so a failed request leaves an empty token.
			_token = AccessToken.EmptyToken;
			
			// A separate HttpRemote per call, with its own queue. ClientId must be non-empty, or
			// Fetch fails without sending anything.
			HttpRemote remote = new HttpRemote(_authHost.Host, _authHost.UriScheme);
			remote.ClientId = _clientId;
			// The credentials travel as URL query parameters to AuthPath + "/token", with no
			// request body.
			return remote.Fetch(
				_authHost.AuthPath + "/token", new Dictionary<string,string>()
				{
					{ "grant_type", "password" },
					{ "login", _username },
					{ "md5", _passwordHash }
				}).Then(delegate(RemoteResponse resp)
				{
					// A failed response leaves the empty token and does not set ErrorMessage.
					if (resp.IsSuccessful)
					{
						_token = new AccessToken(resp.Payload);
						
						// Reads the token just assigned from resp.Payload.
						if (!AccessToken.IsValid)
						{
							string errorMessage = "Got invalid or expired access token";
							Debug.LogError(errorMessage);
							_errorMessage = errorMessage;
						}
					}
				});
		}
	}
}
