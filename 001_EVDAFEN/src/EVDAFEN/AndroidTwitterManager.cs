/*
 * Handles Twitter login and status posting on Android through the TwitterAndroid plugin.
 * Initialize subscribes the login events and starts the plugin once, and only on Android;
 * IsAvailable reports whether that happened. Authorize answers at once when already logged in;
 * otherwise it stores the callback and shows the login dialog, and the success or failure handler
 * invokes it once and clears it. The native composer is reported unsupported.
 */
using System;
using UnityEngine;

namespace EVDAFEN
{
	public class AndroidTwitterManager : TwitterManager
	{
		private Action<bool>	_onAuthorizedCallback;
		private bool			_initialized;

		public AndroidTwitterManager()
		{
		}

		public override void Initialize(string pConsumerKey, string pConsumerSecret)
		{
			// The flag stops repeated calls from subscribing twice; on other platforms nothing is
			// set up and IsAvailable stays false.
			if(!_initialized && Application.platform == RuntimePlatform.Android)
			{
				TwitterAndroidManager.loginDidFailEvent		+= OnTwitterLoginFailed;
				TwitterAndroidManager.loginDidSucceedEvent	+= OnTwitterLoginSucceeded;
				TwitterAndroid.init(pConsumerKey, pConsumerSecret);
				_initialized	= true;
			}
		}

		public override bool IsAvailable
		{
			get
			{
				return _initialized;
			}
		}
		
		private void OnTwitterLoginSucceeded(string pTwitterHandle)
		{
			if(_onAuthorizedCallback != null)
			{
				_onAuthorizedCallback(true);
				_onAuthorizedCallback	= null;
			}
		}

		private void OnTwitterLoginFailed(string pReason)
		{
			if(_onAuthorizedCallback != null)
			{
				_onAuthorizedCallback(false);
				_onAuthorizedCallback	= null;
			}
		}

		public override bool IsAuthorized
		{
			get
			{
				return TwitterAndroid.isLoggedIn();
			}
		}

		public override void Authorize(Action<bool> pCallback)
		{
			if(IsAuthorized)
			{
				if(pCallback != null) pCallback(true);
			}
			else
			{
				// A second Authorize made before the first finishes replaces the stored callback,
				// so only the latest caller is notified.
				_onAuthorizedCallback	= pCallback;
				TwitterAndroid.showLoginDialog();
			}
		}

		public override void PostStatusUpdate(string pText)
		{
			TwitterAndroid.postUpdate(pText);
		}

		public override bool IsNativeComposerSupported
		{
			get
			{
				return false;
			}
		}

		public override bool CanUseNativeComposer
		{
			get
			{
				return false;
			}
		}

		public override void ShowNativeComposer(string pText)
		{
		}

		public override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL)
		{
		}
	}
}
