/*
 * The constructor throws NotSupportedException, so no instance can be created. The remaining
 * members report unavailable and unauthorized with no native composer, and the action methods do
 * nothing.
 */
using System;
using UnityEngine;

namespace EVDAFEN
{
	public class iOSTwitterManager : TwitterManager
	{
		public iOSTwitterManager()
		{
			throw new NotSupportedException("Not supported on this platform");
		}

		public override void Initialize(string pConsumerKey, string pConsumerSecret)
		{
		}

		public override bool IsAvailable
		{
			get
			{
				return false;
			}
		}

		public override bool IsAuthorized
		{
			get
			{
				return false;
			}
		}

		public override void Authorize(Action<bool> pCallback)
		{
			// IsAuthorized is always false, so the callback is never invoked.
			if(IsAuthorized)
			{
				if(pCallback != null)
					pCallback(true);
			}
			else
			{
			}
		}

		public override void PostStatusUpdate(string pText)
		{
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
