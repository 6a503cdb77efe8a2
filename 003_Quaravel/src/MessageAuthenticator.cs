using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// A class that implements HMAC-SHA-1 for message authentication for Quaravel API messages.
	/// </summary>
	public class MessageAuthenticator
	{
		/// <summary>
		/// Header names are matched case-insensitively in ExtractMac.
		/// </summary>
		public const string MacHeader = "X-Quaravel-Mac";

		private string _clientSecret;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Quaravel.MessageAuthenticator"/> class.
		/// </summary>
		/// <param name="clientSecret">Client secret.</param>
		public MessageAuthenticator(string clientSecret)
		{
			_clientSecret = clientSecret;
		}
		
		/// <summary>
		/// Generatses a MAC - useful for debugging.
		/// </summary>
		/// <returns>The hex-formatted MAC string.</returns>
		public string GenerateMAC()
		{
			return GenerateMAC(string.Empty);
		}

		/// <summary>
		/// Generates a MAC from multiple input message strings.
		/// </summary>
		/// <returns>The hex-formatted MAC string.</returns>
		/// <param name="parts">Parts to join with a colon then generate MAC from.</param>
		public string GenerateMAC(params string[] parts)
		{
			// Parts are joined with ':', so ("t", "n", "{}") signs "t:n:{}".
			return GenerateMAC(string.Join(":", parts));	
		}
		
		/// <summary>
		/// Generates a hmac-sha1 mac for the given string, using the given client secret. Useful for debugging.
		/// </summary>
		/// <returns>
		/// The hex-formatted MAC string.
		/// </returns>
		/// <param name="message">The message to generate a MAC for.</param>
		public string GenerateMAC(string message)
		{
			return Crypto.HMACSHA1(message, _clientSecret);
		}
		
		/// <summary>
		/// Authenticates a request and returns if the MAC is valid.
		/// </summary>
		/// <returns>
		/// True if MAC is valid, false if request was invalid
		/// </returns>
		/// <param name="www">Request (HTTP body and headers) to authenticate.</param>
		public bool Authenticate(WWW www, string accessToken, out string newNonce)
		{
			// Any WWW error fails authentication without reading the headers.
			return Authenticate(www.error != null, www.text, www.responseHeaders, accessToken, out newNonce);
		}
		
		public bool Authenticate(bool pIsError, string pBody, Dictionary<string,string> pHeaders, string accessToken, out string newNonce)
		{
			if (pIsError)
			{
				newNonce = null;
				return false;
			}
			
			// Authenticate the response.
			string mac;
			
			if (!ExtractMac(pHeaders, out newNonce, out mac))
			{
				// This is NOT MITM spoofing protection.
				// If we have a valid security nonce the server will have transmitted the header.
				
				Debug.LogError("Malformed or missing authentication header");
				return false;
			}
			
			// Got a body to sign, combine with new nonce
			string signaturePayload = accessToken + ":" + newNonce;
			if (!String.IsNullOrEmpty(pBody))
			{
				signaturePayload += ":" + pBody;
			}
			
			string expectMac = GenerateMAC(signaturePayload);
			
			// This is an ordinal string comparison, so the hex case must match as well.
			if (expectMac != mac)
			{
				Debug.LogError(string.Format("Invalid MAC: expect {0}, got {1}", expectMac, mac));
				return false;
			}
			
			return true;
		}
		
		public bool ExtractMac(WWW www, out string nonce, out string mac)
		{
			if (www.error != null)
			{
				nonce = mac = null;
				return false;
			}
			
			return ExtractMac(www.responseHeaders, out nonce, out mac);
		}
		
		public bool ExtractMac(Dictionary<string,string> pHeaders, out string nonce, out string mac)
		{
			string value = null;

			// The first header matching case-insensitively wins.
			foreach (var kvp in pHeaders)
			{
				if (kvp.Key.Equals(MacHeader, StringComparison.InvariantCultureIgnoreCase))
				{
					value = kvp.Value;
					break;
				}
			}

			if (value == null)
			{
				nonce = mac = null;
				return false;
			}
			
			return ExtractMac(value, out nonce, out mac);
		}
		
		public bool ExtractMac(string macHeader, out string nonce, out string mac)
		{
			// Exactly one colon is required. "n1:ab" gives nonce "n1" and mac "ab". No colon, or
			// more than one, fails. Surrounding whitespace is trimmed from both parts.
			string[] parts = macHeader.Split(new char[] {':'});
			
			if (parts.Length != 2)
			{
				nonce = null;
				mac = null;
				return false;
			}
			
			nonce = parts[0].Trim();
			mac = parts[1].Trim();
			
			return true;
		}
	}
}
