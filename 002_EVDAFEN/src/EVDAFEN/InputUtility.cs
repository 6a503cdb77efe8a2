/*
 * Answers per-frame menu and movement input queries from Unity keys and named joystick axes. Any
 * key hit found through CheckKeys, CheckKeysDown or GetFirstDownConfirmKey sets the shared
 * _everUsedKeyboard flag, which IsKeyboardUser and ShouldPointerBeEnabledByDefault read. Left and
 * up keys switch to the AZERTY layout when the static constructor finds French as the system
 * language. Joystick presses pass through CheckJoystickAxisDown, which keeps a per-axis frame
 * stamp to space out repeats.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EVDAFEN
{
	public static class InputUtility {

		private static readonly KeyCode[] ConfirmKeyCodes = new KeyCode[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 };

		public static bool IsConfirmDown {
			get
			{
				return CheckKeysDown(ConfirmKeyCodes);
			}
		}

		public static KeyCode GetFirstDownConfirmKey()
		{
			// Keys are tested in array order, so when several confirm keys go down in the same
			// frame, the one listed first is returned.
			for (int i = 0; i < ConfirmKeyCodes.Length; ++i) {
				if (Input.GetKeyDown(ConfirmKeyCodes[i]))
				{
					_everUsedKeyboard = true;
					return ConfirmKeyCodes[i];
				}
			}
			return KeyCode.None;
		}

		public static bool IsBackDown {
			get
			{
				// Escape is checked directly and so does not set _everUsedKeyboard; only the
				// joystick button goes through CheckKeysDown.
				return (Input.GetKeyDown(KeyCode.Escape) ||
						CheckKeysDown(KeyCode.JoystickButton3));
			}
		}

		public static bool IsPauseDown {
			get
			{
				return IsBackDown ||
						Input.GetKeyDown(KeyCode.P) ||
						Input.GetKeyDown(KeyCode.Pause);
			}
		}

		static readonly KeyCode[] QwertyLeftKeyCodes = new KeyCode[] { KeyCode.LeftArrow, KeyCode.A };
		static readonly KeyCode[] AzertyLeftKeyCodes = new KeyCode[] { KeyCode.LeftArrow, KeyCode.Q };

		static bool _everUsedKeyboard = false;
		static bool _isAzerty = false;

		static InputUtility()
		{
			_isAzerty = Application.systemLanguage == SystemLanguage.French;
		}

		public static bool IsLeftHeldDown
		{
			get
			{
				// Any negative raw axis value counts as held, without the 0.5 dead zone that the
				// pressed-once properties apply.
				if (Input.GetAxis("JHorizontal") < 0)
					return true;
				else
					return _isAzerty ?
					CheckKeys(AzertyLeftKeyCodes) :
					CheckKeys(QwertyLeftKeyCodes);
			}
		}
		
		public static bool IsRightHeldDown
		{
			get
			{
				if (Input.GetAxis("JHorizontal") > 0)
					return true;
				else
					return CheckKeys(KeyCode.RightArrow, KeyCode.D);
			}
		}

		public static bool IsLeftDown
		{
			get
			{
				if (CheckJoystickAxisDown("JHorizontal", -1))
					return true;
				else
					return _isAzerty ?
						CheckKeysDown(AzertyLeftKeyCodes) :
						CheckKeysDown(QwertyLeftKeyCodes);
			}
		}

		public static bool IsRightDown
		{
			get
			{
				if (CheckJoystickAxisDown("JHorizontal", 1))
					return true;
				else
					return CheckKeysDown(KeyCode.RightArrow, KeyCode.D);
			}
		}

		public static bool IsUpDown
		{
			get
			{
				if (CheckJoystickAxisDown("JVertical", 1))
					return true;
				else
					return _isAzerty ?
						CheckKeysDown(KeyCode.UpArrow, KeyCode.Z) :
						CheckKeysDown(KeyCode.UpArrow, KeyCode.W);
			}
		}

		public static bool IsDownDown
		{
			get
			{
				if (CheckJoystickAxisDown("JVertical", -1))
					return true;
				else
					return CheckKeysDown(KeyCode.DownArrow, KeyCode.S);
			}
		}

		public static bool IsJumpHeldDown
		{
			get
			{
				return CheckKeys(KeyCode.Space, KeyCode.UpArrow, KeyCode.JoystickButton0, KeyCode.JoystickButton1, KeyCode.W, KeyCode.Z, KeyCode.X);
			}
		}

		private static bool CheckKeys(params KeyCode[] pCodes)
		{
			for (int i = 0; i < pCodes.Length; ++i)
			{
				if (Input.GetKey(pCodes[i]))
				{
					_everUsedKeyboard = true;
					return true;
				}
			}
			return false;
		}

		private static bool CheckKeysDown(params KeyCode[] pCodes)
		{
			for (int i = 0; i < pCodes.Length; ++i)
			{
				if (Input.GetKeyDown(pCodes[i]))
				{
					_everUsedKeyboard = true;
					return true;
				}
			}
			return false;
		}

		static Dictionary<string, float> _lastJoystickAxis = null;
		private static bool CheckJoystickAxisDown(string axis, int dir)
		{
			if (_lastJoystickAxis == null)
				_lastJoystickAxis = new Dictionary<string, float>();
			if (!_lastJoystickAxis.ContainsKey(axis))
				_lastJoystickAxis.Add(axis, 0);
			int axisDir = GetJoystickAxis(axis);
			if (axisDir == dir)
			{
				// Fires when this axis already fired in this same frame, so repeated queries
				// agree, or when more frames than 0.25/fixedDeltaTime have passed. With
				// fixedDeltaTime 0.02 that limit is 12.5, so a held stick repeats on the 13th
				// frame after the last fire. The 0 stored on release makes the next tilt fire at
				// once.
				if (_lastJoystickAxis[axis] == Time.frameCount || Time.frameCount - _lastJoystickAxis[axis] > 0.25f/Time.fixedDeltaTime)
				{
					_lastJoystickAxis[axis] = Time.frameCount;
					return true;
				}
			}
			if (axisDir == 0)
			{
				_lastJoystickAxis[axis] = 0;
			}
			return false;
		}

		public static bool IsKeyboardUser {
			get {
				return _everUsedKeyboard;
			}
		}

		private static int GetJoystickAxis(string axis)
		{
			float value = Input.GetAxis(axis);
			// The dead zone is 0.5 either way: 0.3 gives 0, 0.7 gives 1, and exactly -0.5 gives 0.
			return (value < -0.5f) ? -1 : (value > 0.5f ? 1 : 0);
		}

		public static bool ShouldPointerBeEnabledByDefault
		{
			get {	
				return DeviceInfo.IsDeviceDesktop || IsKeyboardUser;	
			}
		}

	}
}
