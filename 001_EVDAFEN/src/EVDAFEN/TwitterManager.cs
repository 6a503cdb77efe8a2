namespace EVDAFEN
{
	using System;

	/// <summary>
	/// Base for Twitter back ends. Tweet chooses how to post, and derived classes supply
	/// authorization, posting and the native composer.
	/// </summary>
	public abstract class TwitterManager 
	{
		private static TwitterManager _instance = null;


		/// <summary>Singleton instance</summary>
		public static TwitterManager Instance
		{
			get
			{
				if (_instance == null)
				{
					// _instance is private and assigned only here, so the instance is always a
					// DummyTwitterManager.
					_instance = new DummyTwitterManager();
				}
				return _instance;
			}
		}


		/// <summary>Allows a user to post a Tweet of given text.</summary>
		/// <param name="pText">Text of the tweet to post, max length is 160 characters</param>
		public void Tweet(string pText)
		{
			// Order of preference: the native composer, then a direct post if already authorized,
			// otherwise authorize first.
			if (CanUseNativeComposer)
			{
				ShowNativeComposer(pText);
			}

			else if (IsAuthorized)
			{
				PostStatusUpdate(pText);
			}

			else
			{
				// The text is posted only if authorization succeeds. On failure it is dropped and
				// the caller gets no notice.
				Authorize(delegate(bool pOk)
				{
					if (pOk)
					{
						PostStatusUpdate(pText);
					}
				});
			}
		}
			

		/// <summary>Initializes the Twitter manager</summary>
		/// <param name="pConsumerKey">Consumer key provided by Twitter</param>
		/// <param name="pConsumerSecret">Consumer secret provided by Twitter</param>
		public abstract void Initialize(string pConsumerKey, string pConsumerSecret);


		/// <summary>Must return True if the API is available and the user has logged in and granted permissions.</summary>
		public abstract bool IsAuthorized { get; }


		/// <summary>
		/// Authorizes the application via Twitter Oauth, or by invoking the native client if available.
		/// Will open an initialized WWW and pass it to a function ProvideAuthorizationPin which will
		/// open the PIN page in the external web browser.
		/// </summary>
		/// <param name="pCallback">Delegate to invoke when authorization is completed, success/fail as bool (can be null)</param>
		public abstract void Authorize(Action<bool> pCallback);


		/// <summary>
		/// Post a status update.
		/// Doesn't currently work with locations, but should if needed
		/// </summary>
		/// <param name="pText">Text of the tweet to post, max length is 160 characters</param>
		public abstract void PostStatusUpdate(string pText);


		/// <summary>True if the underlying platform supports a native tweet composer</summary>
		public abstract bool IsNativeComposerSupported { get; }


		/// <summary>True if the native composer can be used, i.e. it is supported and available</summary>
		public abstract bool CanUseNativeComposer { get; }


		/// <summary>Use a platform-specific native composer to allow the user to send a tweet</summary>
		/// <param name="pText">Message to post</param>
		public abstract void ShowNativeComposer(string pText);


		/// <summary>Use a platform-specific native composer to allow the user to send a tweet, including an image and/or link</summary>
		/// <param name="pText">Message to post</param>
		/// <param name="pImagePath">Path to image to include, or empty path if no image should be attached</param>
		/// <param name="pLinkURL">Url to include in the tweet, or empty path if no attachment should be included</param>
		public abstract void ShowNativeComposer(string pText, string pImagePath, string pLinkURL);


		/// <summary>True if the internet is available</summary>
		public abstract bool IsAvailable { get; }


		/// <summary>Protected constructor to prevent direct instantiation</summary>
		protected TwitterManager()
		{
		}
	}
}
