using System;
using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Represents an OAuth2 access token.
	/// </summary>
	public struct AccessToken
	{
		/// <summary>
		/// Create a new access token using the provided token, refresh token and expiration date.
		/// </summary>
		/// <param name="token">The token string.</param>
		/// <param name="refreshToken">The refresh token.</param>
		/// <param name="expiresAt">The expiration date of the token.</param>
		public AccessToken(string token, string refreshToken, DateTime expiresAt)
		{
			// _receivedAt is always the construction time, even for tokens rebuilt by Deserialize,
			// so ShouldBeRefreshed counts 24 hours from the moment the token was loaded, not from
			// when it was issued.
			_tokenRaw = token;
			_refreshTokenRaw = refreshToken;
			_expiresAt = expiresAt;
			_receivedAt = DateTime.Now;
		}

		/// <summary>
		/// Create a new access token using the provided token, refresh token and expire interval.
		/// </summary>
		/// <param name="token">The token string.</param>
		/// <param name="refreshToken">The refresh token.</param>
		/// <param name="expiresInSeconds">The token expiration interval.</param>
		public AccessToken(string token, string refreshToken, int expiresInSeconds)
		{
			_tokenRaw = token;
			_refreshTokenRaw = refreshToken;
			_receivedAt = DateTime.Now;
			// Expiry is relative to this process's local clock. For example, 3600 seconds received
			// at 10:00 gives an expiry of 11:00 local time.
			_expiresAt = _receivedAt + TimeSpan.FromSeconds(expiresInSeconds);
		}

		/// <summary>
		/// Create an access token using the provided JSON data.
		/// </summary>
		/// <param name="json">The JSON containing the token data.</param>
		public AccessToken(JValue json)
		{
			if (json != null)
			{
				_tokenRaw = json["access_token"].StringValue;
				_refreshTokenRaw = json["refresh_token"].StringValue;
				_receivedAt = DateTime.Now;
				// If "expires_in" is absent or doesn't parse as an Int32, expiresIn stays -1
				// (TryParse also writes 0 on failure). Either way the token is already expired, or
				// expires immediately, and IsValid is false.
				int expiresIn = -1;
				if (json.ContainsKey("expires_in"))
				{
					Int32.TryParse(json["expires_in"].ToString(), out expiresIn);
				}
				_expiresAt = _receivedAt + TimeSpan.FromSeconds(expiresIn);
			}
			else
			{
				// A struct constructor may assign this. A null json therefore yields the same
				// value as EmptyToken.
				this = EmptyToken;
			}
		}

		/// <summary>
		/// Gets the actual token string.
		/// </summary>
		public string TokenString { get { return _tokenRaw; } }

		/// <summary>
		/// Gets the refresh token.
		/// </summary>
		public string RefreshTokenString { get { return _refreshTokenRaw; } }

		/// <summary>
		/// Gets whether this token is still valid.
		/// </summary>
		public bool IsValid { get { return !IsExpired && !string.IsNullOrEmpty(_tokenRaw); } }

		/// <summary>
		/// Gets whether this token has expired.
		/// </summary>
		public bool IsExpired { get { return DateTime.Now >= _expiresAt; } }

		/// <summary>
		/// Gets whether this token should be refreshed.
		/// </summary>
		public bool ShouldBeRefreshed { get { return _receivedAt + RefreshInterval <= DateTime.Now; } }

		/// <summary>
		/// Gets the expiration time of this token.
		/// </summary>
		public DateTime ExpireTime { get { return _expiresAt; } }

		/// <summary>
		/// Returns a string with the values of this token, for debugging.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			// The output includes the raw token and refresh token, so any log that receives this
			// string holds the credentials.
			return string.Format("[{0}, refresh={1}, expire={2}]", _tokenRaw, _refreshTokenRaw, _expiresAt);
		}

		/// <summary>
		/// Serializes this token for storage.
		/// </summary>
		/// <returns>The serialized token.</returns>
		public string Serialize()
		{
			// The format is "token,refresh,expiryBinary" with ',' as the separator. A token or
			// refresh token containing a comma produces more than three parts, and Deserialize
			// then rejects it. ToBinary keeps the DateTimeKind, so the expiry round-trips exactly.
			return string.Format("{0},{1},{2}", _tokenRaw, _refreshTokenRaw, _expiresAt.ToBinary());
		}


		/// <summary>
		/// Deserialize a serialized access token.
		/// </summary>
		/// <param name="serializedToken">The serialized token.</param>
		/// <returns>The deserialized access token.</returns>
		public static AccessToken Deserialize(string serializedToken)
		{
			if (string.IsNullOrEmpty(serializedToken))
			{
				return EmptyToken;
			}
			var components = serializedToken.Split(',');
			// A null token or refresh token serializes as an empty field. That still gives three
			// parts, and the result comes back as a token with empty strings, which is invalid.
			if (components.Length != 3)
			{
				Debug.LogError("Bad access token format");
				return EmptyToken;
			}
			long expires;
			if (!long.TryParse(components[2], out expires))
			{
				Debug.LogError("Could not parse token expire time");
				return EmptyToken;
			}
			return new AccessToken(components[0], components[1], DateTime.FromBinary(expires));
		}

		/// <summary>
		/// Gets an empty token.
		/// </summary>
		/// <value>The token.</value>
		public static AccessToken EmptyToken
		{
			get
			{
				// It expires at creation time, so IsValid and IsExpired report an unusable token
				// straight away. A new instance is built on every access.
				return new AccessToken(null, null, DateTime.Now);
			}
		}

		/// <summary>
		/// The duration between which this token should be refreshed.
		/// </summary>
		private static readonly TimeSpan RefreshInterval = TimeSpan.FromHours(24);

		/// <summary>
		/// The access token.
		/// </summary>
		private readonly string _tokenRaw;
		/// <summary>
		/// The refresh token.
		/// </summary>
		private readonly string _refreshTokenRaw;
		/// <summary>
		/// The expiration date.
		/// </summary>
		private readonly DateTime _expiresAt;
		/// <summary>
		/// The token issue date.
		/// </summary>
		private readonly DateTime _receivedAt;
	}
}
