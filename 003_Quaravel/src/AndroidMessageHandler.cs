using System;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Handles messages from the Java-based authorization.
	/// </summary>
	class AndroidMessageHandler : MonoBehaviour
	{
		/// <summary>
		/// These are plain delegate fields, so assigning with = would replace every subscriber.
		/// </summary>
		public Action<string> AuthSucceeded;
		public Action<string> AuthFailed;
		public Action<string> AuthCancelled;
		public Action<SimpleSignupUpgradeResult> UpgradeResult;

		/// <summary>
		/// Callback for authentication successful.
		/// </summary>
		/// <param name="tokenString">The token string which can be decoded into an AccessToken instance.</param>
		public void OnAuthSuccess(string tokenString)
		{
			if (AuthSucceeded != null)
			{
				AuthSucceeded(tokenString);
			}
		}

		/// <summary>
		/// Callback for authentication failed.
		/// </summary>
		/// <param name="message">The failure message.</param>
		public void OnAuthFailed(string message)
		{
			if (AuthFailed != null)
			{
				AuthFailed(message);
			}
		}

		/// <summary>
		/// Callback for authentication cancelled.
		/// </summary>
		/// <param name="message">The message indicating any arbitrary message from the handler.</param>
		public void OnAuthCancelled(string message)
		{
			if (AuthCancelled != null)
			{
				AuthCancelled(message);
			}
		}

		public void OnUpgradeResult(string message)
		{
			if (UpgradeResult != null)
			{
				// Parse into our enum
				SimpleSignupUpgradeResult result = (SimpleSignupUpgradeResult) Enum.Parse(typeof(SimpleSignupUpgradeResult), message, true);
				UpgradeResult(result);
			}
		}
	}
}
