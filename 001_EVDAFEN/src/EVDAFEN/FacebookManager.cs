namespace EVDAFEN
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Base for platform-specific Facebook back ends. It holds the logged-in user's id, name and
	/// picture and the permission lists, and every Graph call goes through GraphRequest.
	/// </summary>
	public abstract class FacebookManager
	{
		/// <summary>Invoked when the user has authorized (or cancelled) the app</summary>
		/// <param name="pWasCancelled">True if the user cancelled the login process</param>
		public event System.Action<bool> Authorized;

		/// <summary>Invoked when the user session has ended</summary>
		public event System.Action SessionEnded;


		private static FacebookManager _instance = null;

		/// <summary>Facebook application ID</summary>
		public string ApplicationId { get; protected set; }

		/// <summary>Facebook User ID string, numeric</summary>
		public string UserId { get; protected set; }

		/// <summary>User name as submitted to Facebook</summary>
		public string UserName { get; protected set; }

		/// <summary>Facebook user's profile picture</summary>
		public Texture2D UserPortrait { get; protected set; }

		/// <summary>Read permissions granted</summary>
		public string[] ReadPermissions { get; protected set; }

		/// <summary>Publish permissions granted</summary>
		public string[] PublishPermissions { get; protected set; }

		/// <summary>
		/// Is the platform available for this app?
		/// Availability = time to ask user for login
		/// </summary>
		public bool IsAvailable { get; protected set; }

		/// <summary>
		/// Can the feed dialog box be opened on this platform?
		/// </summary>
		public bool IsPostDialogAvailable { get; protected set; }


		/// <summary>Called by sub classes to invoke the Authorized event</summary>
		/// <param name="pWasCancelled"></param>
		protected void OnAuthorized(bool pWasCancelled)
		{
			// An event with no subscribers is null, so it is checked before raising. The same
			// pattern is used by every On method in these managers.
			if (Authorized != null)
			{
				Authorized(pWasCancelled);
			}
		}

		/// <summary>Called by sub classes to invoke the SessionEnded event</summary>
		protected void OnSessionEnded()
		{
			if (SessionEnded != null)
			{
				SessionEnded();
			}
		}


		/// <summary>
		/// Do we have permissions to use basic info (birthday, email or location?)
		/// </summary>
		public bool HasBasicInformation
		{
			get
			{
				List<string> permissions = GrantedPermissions;
				// True as soon as any one of the three permissions is granted. It does not need
				// all of them.
				foreach (string permission in permissions)
				{
					if (permission == "user_birthday"
						|| permission == "email"
						|| permission == "user_location")
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Check if we have all needed permissions
		/// </summary>
		public bool HasAllPermissions
		{
			get
			{
				// False until both permission lists have been stored, so the Concatenate call
				// below is reached only when neither list is null.
				bool yes = ReadPermissions != null && PublishPermissions != null;
				return yes && HasPermissions(ReadPermissions.Concatenate(PublishPermissions));
			}
		}


		/// <summary>
		/// Security and permissions - derived classes should implement platform-specific handling
		/// see http://developers.facebook.com/docs/reference/api/permissions/ for more
		/// </summary>
		public abstract List<string> GrantedPermissions { get; }

		/// <summary>
		/// Initializer - great for ios, but must be updated for any windows platform
		/// pAppId = Facebook Application ID
		/// pReadPermissions = Permissions for reading (see http://developers.facebook.com/docs/reference/api/permissions/)
		/// pPublishPermissions = Permissions for publishing (same site as above)
		/// </summary>
		public abstract void Initialize(string pAppId, string[] pReadPermissions, string[] pPublishPermissions);


		/// <summary>
		/// Authorize/request permissions for you Facebook application.
		/// Invokes Authorized event when operation completes or is cancelled by the user
		/// pCallback = Delegate to invoke when Authorized event (above) is invoked, can be null
		/// </summary>
		public abstract void Authorize(Action pCallback);


		/// <summary>
		/// End the Facebook session, invokes SessionEnded event when completed
		/// </summary>
		public abstract void EndSession();


		/// <summary>Checks if a permission has been granted</summary>
		/// <param name="pPermission">Permission to check</param>
		/// <returns>True if the permission has been granted</returns>
		public bool HasPermission(string pPermission)
		{
			return HasPermissions(new string[] { pPermission });
		}

		/// <summary>Checks if a series of permissions have been granted</summary>
		/// <param name="pPermissions">Permissions required</param>
		/// <returns>True only if all permissions have been granted</returns>
		public bool HasPermissions(string[] pPermissions)
		{
			// A null request is logged and treated as not granted.
			if (pPermissions == null)
			{
				Debug.LogError("Null permissions");
				return false;
			}

			List<string> permissions = GrantedPermissions;
			// If nothing is granted, only an empty request passes.
			if (permissions == null)
			{
				return pPermissions.Length == 0;
			}
			else
			{
				// Every requested permission must be in the granted list. Example: with {"email"}
				// granted, asking for {"email", "user_location"} returns false.
				foreach (string permission in pPermissions)
				{
					if (!permissions.Contains(permission))
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Updates the user ID string from the data returned by the Facebook "me" id.
		/// Not intended to be used externally.
		/// </summary>
		protected void UpdateUserID()
		{
			// Queries only while the id or the name is still missing, so calls after a successful
			// fetch do nothing.
			if (string.IsNullOrEmpty(UserId) || string.IsNullOrEmpty(UserName))
			{
				GraphGet("me", new Dictionary<string, object>(), delegate(object obj)
				{
					Hashtable response = obj as Hashtable;
					if (response != null)
					{
						// The casts expect both "id" and "name" in the response to be strings.
						UserId = (string)response["id"];
						UserName = (string)response["name"];

						// The picture URL needs the id, so the download starts only once the "me"
						// response arrives. If it fails, UserPortrait keeps its previous value.
						WWWUtility.OpenURL(string.Format("http://graph.facebook.com/{0}/picture", UserId), delegate(bool pOk, WWW pWWW)
						{
							if (pOk)
							{
								if (pWWW.textureNonReadable != null)
								{
									UserPortrait = pWWW.textureNonReadable;
								}
								else
								{
									Debug.LogWarning("Couldn't download user's profile picture");
								}
							}
						});

						Debug.Log("Got user's Facebook ID: " + UserId);
					}
					else
					{
						Debug.LogWarning("Failed to fetch user's Facebook ID");
					}
				});
			}
		}


		/// <summary>
		/// Invoke a Facebook GET command
		/// pPath is URL/name of resource
		///   if pPath == "me" then user's own profile is fetched, handled another way for now (as of 2012-10-29)
		/// pCallback = method to invoke when data is returned, can be null if no result handling is wanted
		/// </summary>
		public void GraphGet(string pPath, Action<object> pCallback)
		{
			// Passes null parameters on, so GraphRequest must accept a null dictionary.
			GraphGet(pPath, null, pCallback);
		}

		/// <summary>
		/// Invoke a Facebook GET command
		/// pPath is URL/name of resource
		///   if pPath == "me" then user's own profile is fetched, handled another way for now (as of 2012-10-29)
		/// pParameters = parameters to submit, can be null
		/// pCallback = method to invoke when data is returned, can be null if no result handling is wanted
		/// </summary>
		public void GraphGet(string pPath,
		                     Dictionary<string, object> pParameters,
		                     Action<object> pCallback)
		{
			GraphRequest(pPath, "GET", pParameters, pCallback);
		}


		/// <summary>
		/// Invoke a Facebook POST command
		/// pPath is URL/name of resource
		///   if pPath == "me" then the user's own profile is targeted, often not of interest
		/// pParameters = parameters to submit, such as an object
		///     If Dictionary contains `message` key then the message and post is considered a status update
		///     and will be formatted differently (as of 2012-10-31)
		///     User must have granted appropriate permissions for posting to work
		/// pCallback = method to invoke when data is returned, can be null if no result handling is wanted
		/// </summary>
		public void GraphPost(string pPath,
		                      Dictionary<string, object> pParameters)
		{
			GraphPost(pPath, pParameters, null);
		}

		/// <summary>
		/// Invoke a Facebook POST command
		/// pPath is URL/name of resource
		///   if pPath == "me" then the user's own profile is targeted, often not of interest
		/// pParameters = parameters to submit, such as an object
		///     If Dictionary contains `message` key then the message and post is considered a status update
		///     and will be formatted differently (as of 2012-10-31)
		///     User must have granted appropriate permissions for posting to work
		/// pCallback = method to invoke when data is returned, can be null if no result handling is wanted
		/// </summary>
		public void GraphPost(string pPath,
		                      Dictionary<string, object> pParameters,
		                      Action<object> pCallback)
		{
			GraphRequest(pPath, "POST", pParameters, pCallback);
		}

		/// <summary>Invoke the Facebook feed dialog</summary>
		public abstract void ShowPostDialog(string pTitle,
			string pCaption,
			string pMessage,
			string pLinkURL,
			string pPictureURL);

		/// <summary>Use the native composer on the platform</summary>
		public abstract bool CanUseNativeComposer { get; }


		/// <summary>
		/// The single point where each derived class performs requests. pMethod is "GET" or "POST",
		/// as passed by the wrappers above.
		/// </summary>
		protected abstract void GraphRequest(string pPath,
		                                     string pMethod,
		                                     Dictionary<string, object> pParameters,
		                                     Action<object> pCallback);

		protected abstract void ShowNativeComposer(string pText);

		protected abstract void ShowNativeComposer(string pText, string pImagePath, string pLinkURL);


		/// <summary>Singleton instance</summary>
		public static FacebookManager Instance
		{
			get
			{
				// First access creates a DummyFacebookManager. _instance is private and assigned
				// only here, so that is the object every caller receives.
				if (_instance == null)
				{
					_instance = new DummyFacebookManager();
				}
				return _instance;
			}
		}


		/// <summary>Protected constructor to prevent direct instantiation</summary>
		protected FacebookManager()
		{
			// Defaults to true. A derived constructor runs after this one and can change it.
			IsPostDialogAvailable = true;
		}
	}
}
