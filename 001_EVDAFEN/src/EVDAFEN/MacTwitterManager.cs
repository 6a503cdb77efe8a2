using System;
using UnityEngine;

namespace EVDAFEN
{
	/// <summary>
	/// Reports itself available and the native composer usable, yet every action does nothing and
	/// Authorize never calls back.
	/// </summary>
	public class MacTwitterManager : TwitterManager
	{
	// Creates an instance of the Twitter Manager class
	public MacTwitterManager()
	{
	}
		public override void Initialize(string pConsumerKey, string pConsumerSecret){}

		public override void Authorize(Action<bool> pCallback){}

		public override void PostStatusUpdate(string pText){}

		public override void ShowNativeComposer(string pText){}

		public override void ShowNativeComposer(string pText, string pImagePath, string pLinkURL){}
		
	// Provides an accessor to determine the authenticated status for the Twitter account
	public override bool IsAuthorized
	{
		get
		{
			return false;
		}
	}

	// Provides an accessor to determine if supports native composer
	public override bool IsNativeComposerSupported
	{
		get
		{
			return true;
		}
	}

	// Provides an accessor to determine if the Twitter native composer is available
	public override bool CanUseNativeComposer
	{
		get
		{
			return true;
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return true;
		}
	}
}
}
