/*
 * Twitter manager that is never available or authorized. Initialize, posting and the composer
 * methods do nothing, and the native composer is reported unsupported.
 */
using UnityEngine;
using System;

namespace EVDAFEN
{
	public class DummyTwitterManager : TwitterManager
	{
		public DummyTwitterManager()
		{
		}

		public override void Authorize(Action<bool> pCallback)
		{
			// The callback runs synchronously with false, before Authorize returns.
			if(pCallback != null) pCallback(false);
		}

		public override bool IsAuthorized
		{
			get
			{
				return false;
			}
		}

		public override void Initialize(string pConsumerKey, string pConsumerSecret)
		{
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

		public override bool IsAvailable
		{
			get
			{
				return false;
			}
		}
	}
}
