// The typed commands of the start, one a line:
//   key NAME [FRAMES]   press a KeyCode for one frame, or hold it FRAMES frames (A+B: both)
//   click NAME          press and release the mouse on the named active object's collider
//   click X Y           press and release the mouse on a screen point
//   drag X1 Y1 X2 Y2 [FRAMES]
//                       press the mouse on the first screen point, move it to the second over FRAMES
//                       frames (default 10) and release it there
//   wait FRAMES         run frames
//   screen              print the active objects, the active menu, the shown texts and the GUI texts
//   quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Start
{
	public class Commands
	{
		// Frames run after each command so that its results show (0.6 s, past a menu transition).
		public const int SettleFrames = 30;

		// Frames a drag takes to move, unless given (0.2 s).
		const int DragFrames = 10;

		readonly TextWriter _output;

		public Commands(TextWriter output)
		{
			_output = output;
		}

		public void Load(string scene)
		{
			Application.LoadLevel(scene);
			EngineHost.Frames(SettleFrames);
		}

		// Runs one command line; false when the run should end.
		public bool Execute(string line)
		{
			string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#"))
			{
				return true;
			}
			try
			{
				switch (parts[0])
				{
					case "key":
						Key(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 0);
						break;
					case "click":
						float x, y;
						if (parts.Length == 3 && TryFloat(parts[1], out x) && TryFloat(parts[2], out y))
						{
							Click(new Vector3(x, y, 0f));
						}
						else
						{
							Click(string.Join(" ", parts, 1, parts.Length - 1));
						}
						break;
					case "drag":
						Drag(new Vector3(Float(parts[1]), Float(parts[2]), 0f), new Vector3(Float(parts[3]), Float(parts[4]), 0f),
							parts.Length > 5 ? int.Parse(parts[5]) : DragFrames);
						break;
					case "wait":
						EngineHost.Frames(int.Parse(parts[1]));
						break;
					case "screen":
						Screen();
						break;
					case "quit":
						return false;
					default:
						_output.WriteLine("unknown command: " + line);
						break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				_output.WriteLine("bad command: " + line + " (" + e.Message + ")");
			}
			return !EngineHost.QuitRequested;
		}

		static bool TryFloat(string s, out float f)
		{
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
		}

		static float Float(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		// NAME may join keys with '+' to press or hold them together (RightArrow+Space).
		public void Key(string name, int frames)
		{
			KeyCode[] keys = name.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
			foreach (KeyCode key in keys)
			{
				if (frames <= 0)
				{
					EngineHost.PressKey(key);
				}
				else
				{
					EngineHost.HoldKey(key, true);
				}
			}
			if (frames > 0)
			{
				EngineHost.Frames(frames);
				foreach (KeyCode key in keys)
				{
					EngineHost.HoldKey(key, false);
				}
			}
			// A hold has let time pass already: the release shows in the next frame, and holds
			// given one after another play on almost without a break.
			EngineHost.Frames(Math.Max(1, SettleFrames - frames));
		}

		// The collider centre of the named active object, as the camera that draws its layer sees it.
		public void Click(string name)
		{
			BoxCollider box = UnityEngine.Object.FindObjectsOfType<BoxCollider>()
				.FirstOrDefault(b => b.enabled && b.gameObject.activeInHierarchy && b.gameObject.name == name);
			GameObject go = box != null ? box.gameObject : GameObject.Find(name);
			if (go == null)
			{
				_output.WriteLine("no active object named " + name);
				return;
			}
			Vector3 centre = box != null ? box.bounds.center : go.transform.position;
			Camera camera = Camera.allCameras.FirstOrDefault(c => (c.cullingMask & (1 << go.layer)) != 0 && InView(c, centre));
			if (camera == null)
			{
				_output.WriteLine("no camera shows " + name);
				return;
			}
			Click(camera.WorldToScreenPoint(centre));
		}

		static bool InView(Camera camera, Vector3 point)
		{
			Vector3 v = camera.WorldToViewportPoint(point);
			return v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
		}

		public void Click(Vector3 screenPoint)
		{
			EngineHost.SetMousePosition(screenPoint);
			EngineHost.Frame();
			EngineHost.SetMouseButton(0, true);
			EngineHost.Frame();
			EngineHost.SetMouseButton(0, false);
			EngineHost.Frames(SettleFrames);
		}

		// Button 0 goes down at from, the mouse moves to to in even steps, one a frame, and goes up there.
		public void Drag(Vector3 from, Vector3 to, int frames)
		{
			EngineHost.SetMousePosition(from);
			EngineHost.SetMouseButton(0, true);
			EngineHost.Frame();
			for (int i = 1; i <= frames; i++)
			{
				EngineHost.SetMousePosition(from + (to - from) * ((float)i / frames));
				EngineHost.Frame();
			}
			EngineHost.SetMouseButton(0, false);
			EngineHost.Frames(SettleFrames);
		}

		// The tree of active objects, the active menu, the text of every active text mesh and the
		// GUI texts drawn in the last frame, each at its centre as a screen point.
		public void Screen()
		{
			_output.WriteLine("scene: " + Application.loadedLevelName);
			_output.WriteLine("menu: " + MenuManager.Instance.ActiveMenuId);
			List<Transform> roots = UnityEngine.Object.FindObjectsOfType<Transform>()
				.Where(t => t.parent == null && t.gameObject.activeInHierarchy).ToList();
			WriteChildren(roots, 1);
			_output.WriteLine("texts:");
			foreach (Transform root in roots)
			{
				WriteTexts(root);
			}
			_output.WriteLine("gui:");
			foreach ((Vector3 at, string text) in GUI.texts)
			{
				_output.WriteLine("  " + Mathf.RoundToInt(at.x) + " " + Mathf.RoundToInt(at.y) + ": \"" + text.Replace("\n", "\\n") + "\"");
			}
		}

		// In the order of the tree, as the screen lays them out.
		void WriteTexts(Transform t)
		{
			tk2dTextMesh mesh = t.GetComponent<tk2dTextMesh>();
			Renderer renderer = t.GetComponent<Renderer>();
			if (mesh != null && !string.IsNullOrEmpty(mesh.text) && (renderer == null || renderer.enabled))
			{
				_output.WriteLine("  " + PathOf(t) + ": \"" + mesh.text.Replace("\n", "\\n") + "\"");
			}
			foreach (Transform child in t)
			{
				if (child.gameObject.activeSelf)
				{
					WriteTexts(child);
				}
			}
		}

		// Siblings of one name are written once, with their count.
		void WriteChildren(List<Transform> children, int depth)
		{
			foreach (IGrouping<string, Transform> group in children.GroupBy(t => t.name))
			{
				Transform first = group.First();
				int count = group.Count();
				string components = string.Join(", ", first.GetComponents<Component>()
					.Where(c => !(c is Transform)).Select(c => c.GetType().Name));
				_output.WriteLine(new string(' ', depth * 2) + first.name + (count > 1 ? " x" + count : "")
					+ (components.Length > 0 ? " [" + components + "]" : ""));
				List<Transform> inner = new List<Transform>();
				foreach (Transform t in group)
				{
					foreach (Transform child in t)
					{
						if (child.gameObject.activeSelf)
						{
							inner.Add(child);
						}
					}
				}
				WriteChildren(inner, depth + 1);
			}
		}

		static string PathOf(Transform t)
		{
			string path = t.name;
			for (Transform p = t.parent; p != null; p = p.parent)
			{
				path = p.name + "/" + path;
			}
			return path;
		}
	}
}
