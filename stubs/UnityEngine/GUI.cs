// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Immediate-mode GUI: nothing is drawn; a button reports the injected mouse click inside its rect, and the
// texts of the frame's GUI pass are kept for the start to print.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text = string.Empty;

		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text ?? string.Empty;
		}
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;

		internal GUIStyleState Copy()
		{
			return new GUIStyleState { background = background, textColor = textColor };
		}
	}

	// Text is measured from the font size: each character half as wide as the size, lines 1.15 times as tall.
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			normal = other.normal.Copy();
			hover = other.hover.Copy();
			active = other.active.Copy();
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
			margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
		}

		float Size { get { return fontSize > 0 ? fontSize : 13; } }
		float LineHeight { get { return Mathf.Ceil(Size * 1.15f); } }
		float CharWidth { get { return Size * 0.5f; } }

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = content.text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			return new Vector2(longest * CharWidth + padding.horizontal, lines.Length * LineHeight + padding.vertical);
		}

		// With word wrap, words are laid greedily into lines that fit the width.
		public float CalcHeight(GUIContent content, float width)
		{
			if (!wordWrap) return CalcSize(content).y;
			int perLine = Math.Max(1, (int)((width - padding.horizontal) / CharWidth));
			int lines = 0;
			foreach (string paragraph in content.text.Split('\n'))
			{
				lines++;
				int used = 0;
				foreach (string word in paragraph.Split(' '))
				{
					int need = used == 0 ? word.Length : used + 1 + word.Length;
					if (need <= perLine)
					{
						used = need;
						continue;
					}
					if (used > 0) lines++;
					lines += Math.Max(0, (word.Length - 1) / perLine);
					used = word.Length % perLine == 0 && word.Length > 0 ? perLine : word.Length % perLine;
				}
			}
			return lines * LineHeight + padding.vertical;
		}
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static int _usedFrame = -1;

		// The texts drawn in this frame's GUI pass (labels, boxes, buttons), each at its rect's centre
		// as a screen point, y up as the mouse has it. EngineHost clears them before OnGUI.
		internal static readonly List<(Vector3 at, string text)> texts = new List<(Vector3, string)>();

		internal static void Drawn(Rect rect, string text)
		{
			if (string.IsNullOrEmpty(text)) return;
			Vector3 p = matrix.MultiplyPoint3x4(new Vector3(rect.center.x, rect.center.y, 0f));
			texts.Add((new Vector3(p.x, Screen.height - p.y, 0f), text));
		}

		// For EngineHost.Reset: the frame count starts again, so a click already used must be forgotten.
		internal static void Reset()
		{
			color = Color.white;
			matrix = Matrix4x4.identity;
			_usedFrame = -1;
			GUILayout.frame = -1;
		}

		// True once a frame, for the first button drawn under the mouse when button 0 went up.
		internal static bool Clicked(Rect rect)
		{
			if (!Input.GetMouseButtonUp(0) || _usedFrame == Time.frameCount) return false;
			Vector3 mouse = Input.mousePosition;
			Vector3 p = matrix.inverse.MultiplyPoint3x4(new Vector3(mouse.x, Screen.height - mouse.y, 0f));
			if (!rect.Contains(new Vector2(p.x, p.y))) return false;
			_usedFrame = Time.frameCount;
			return true;
		}

		public static bool Button(Rect position, string text)
		{
			Drawn(position, text);
			return Clicked(position);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Drawn(position, text);
			return Clicked(position);
		}

		public static void Label(Rect position, string text)
		{
			Drawn(position, text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Drawn(position, text);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Drawn(position, content.text);
		}

		public static void Box(Rect position, string text)
		{
			Drawn(position, text);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}

		// No keyboard text is injected, so the text comes back as it was.
		public static string TextField(Rect position, string text)
		{
			return text;
		}
	}

	// Controls are stacked top-down, each as wide as the screen less its margins.
	public static class GUILayout
	{
		static readonly GUIStyle ButtonStyle = new GUIStyle { padding = new RectOffset(6, 6, 3, 3), margin = new RectOffset(4, 4, 4, 4), alignment = TextAnchor.MiddleCenter };

		internal static int frame = -1;
		static float _y;

		static Rect Next(GUIStyle style, GUIContent content)
		{
			if (frame != Time.frameCount)
			{
				frame = Time.frameCount;
				_y = 0f;
			}
			float height = style.CalcSize(content).y;
			Rect r = new Rect(style.margin.left, _y + style.margin.top, Screen.width - style.margin.horizontal, height);
			_y = r.yMax + style.margin.bottom;
			return r;
		}

		public static bool Button(string text)
		{
			Rect r = Next(ButtonStyle, new GUIContent(text));
			GUI.Drawn(r, text);
			return GUI.Clicked(r);
		}
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivot)
		{
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one)
				* Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	// Editor drawing: nothing is drawn; the colour is kept.
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
