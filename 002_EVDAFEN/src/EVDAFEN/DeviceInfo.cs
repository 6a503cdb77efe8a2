using System;
using UnityEngine;

namespace EVDAFEN
{
	/// <summary>
	/// What the game needs to know about the device it runs on.
	/// </summary>
	public static class DeviceInfo
	{
		private const string IdentifierKey = "DeviceInfo.UniqueIdentifier";

		/// <summary>
		/// Made once per install and kept in PlayerPrefs.
		/// </summary>
		public static string UniqueIdentifier
		{
			get
			{
				if (!PlayerPrefs.HasKey(IdentifierKey))
				{
					PlayerPrefs.SetString(IdentifierKey, Guid.NewGuid().ToString("N"));
					PlayerPrefs.Save();
				}
				return PlayerPrefs.GetString(IdentifierKey);
			}
		}

		/// <summary>
		/// The install's identifier on Android; other platforms have none.
		/// </summary>
		public static string AndroidId
		{
			get { return Application.platform == RuntimePlatform.Android ? UniqueIdentifier : string.Empty; }
		}

		public static bool IsDeviceDesktop
		{
			get { return Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer; }
		}

		/// <summary>
		/// Phones are 16:9 or longer; tablets are squarer (4:3, 16:10).
		/// </summary>
		public static bool IsDeviceTablet
		{
			get
			{
				float longSide = Mathf.Max(Screen.width, Screen.height);
				float shortSide = Mathf.Min(Screen.width, Screen.height);
				return !IsDeviceDesktop && shortSide > 0 && longSide / shortSide < 1.7f;
			}
		}

		/// <summary>
		/// Phones and tablets have touch screens and accelerometers; desktops have neither.
		/// </summary>
		public static bool IsTouchSupported
		{
			get { return !IsDeviceDesktop; }
		}

		public static bool IsTiltSupported
		{
			get { return !IsDeviceDesktop; }
		}
	}
}
