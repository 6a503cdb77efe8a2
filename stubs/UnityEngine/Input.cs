// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Input: keys and mouse injected through EngineHost; no axes, no touches, no accelerometer.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		A = 97,
		D = 100,
		F = 102,
		P = 112,
		Q = 113,
		S = 115,
		W = 119,
		X = 120,
		Z = 122,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		JoystickButton0 = 330,
		JoystickButton1 = 331,
		JoystickButton3 = 333
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	// What the host sets applies from the next frame: a key held this frame and not the last is
	// "down", one held the last frame and not this one is "up".
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static readonly bool[] mouseHeld = new bool[3];
		internal static Vector3 mousePositionValue;
		static HashSet<KeyCode> current = new HashSet<KeyCode>();
		static HashSet<KeyCode> previous = new HashSet<KeyCode>();
		static bool[] mouseCurrent = new bool[3];
		static bool[] mousePrevious = new bool[3];

		public static bool multiTouchEnabled
		{
			get { return false; }
		}

		internal static void Reset()
		{
			held.Clear();
			pressed.Clear();
			current = new HashSet<KeyCode>();
			previous = new HashSet<KeyCode>();
			mouseCurrent = new bool[3];
			mousePrevious = new bool[3];
			for (int i = 0; i < 3; i++)
			{
				mouseHeld[i] = false;
			}
			mousePositionValue = Vector3.zero;
		}

		internal static void NextFrame()
		{
			previous = current;
			current = new HashSet<KeyCode>(held);
			current.UnionWith(pressed);
			pressed.Clear();
			mousePrevious = mouseCurrent;
			mouseCurrent = (bool[])mouseHeld.Clone();
		}

		public static bool GetKey(KeyCode key)
		{
			return current.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return current.Contains(key) && !previous.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !current.Contains(key) && previous.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static bool GetMouseButton(int button)
		{
			return mouseCurrent[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseCurrent[button] && !mousePrevious[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return !mouseCurrent[button] && mousePrevious[button];
		}

		public static Vector3 mousePosition
		{
			get { return mousePositionValue; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}
	}
}
