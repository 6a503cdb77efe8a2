using System;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// A singleton gameobject to listen to Objective-C messages sent from the native code
	/// when an IPhoneAuthorization is made.
	/// </summary>
	internal class IPhoneMessageHandler : MonoBehaviour
	{
		/// <summary>
		/// Multicast delegates. Each subscribed IPhoneAuthorization receives every result.
		/// </summary>
		public Action<string> AuthSucceeded;
		public Action<string> AuthFailed;
		public Action<string> AuthCancelled;
		public Action<SimpleSignupUpgradeResult> UpgradeResult;
		
		/// <summary>
		/// This function is the callback for when the authorization succeeded.
		/// </summary>
		/// <param name="tokenString">The oauth access token string when auth succeeds.</param>
		public void OnAuthSuccess(string tokenString)
		{
			if (AuthSucceeded != null) AuthSucceeded(tokenString);
		}
		
		/// <summary>
		/// This function is the callback for when the authorization failed.
		/// </summary>
		public void OnAuthFailed(string message)
		{
			if (AuthFailed != null) AuthFailed(message);
		}
		
		/// <summary>
		/// This function is the callback for when the authorization was cancelled.
		/// </summary>
		public void OnAuthCancelled(string message)
		{
			if (AuthCancelled != null) AuthCancelled(message);
		}
		
		/// <summary>
		/// This function is the callback for when an upgrade result is called.
		/// </summary>
		public void OnUpgradeResult(string message)
		{
			if (UpgradeResult != null)
			{
				// Parsing ignores case. A message naming no SimpleSignupUpgradeResult value throws
				// ArgumentException. Parsing happens only when there is a subscriber.
				SimpleSignupUpgradeResult strIndication = 
					(SimpleSignupUpgradeResult) Enum.Parse(typeof(SimpleSignupUpgradeResult), message, true);
				
				UpgradeResult(strIndication);
			}
		}
	}
}
