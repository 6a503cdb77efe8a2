// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// EngineHost: what the editor's play mode does. It holds the scene, runs the frame loop with simulated
// time, sends the messages by name, runs coroutines and Invoke, loads scenes through registered
// builders, and lets the start or a test inject input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		const float FrameTime = 0.02f;
		const double Epsilon = 1e-5;
		const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Component> pending = new List<Component>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int building;
		static string pendingLevel;
		static bool inFrame;
		static bool atEndOfFrame;

		internal static string dataPath = Directory.GetCurrentDirectory();

		public static bool QuitRequested { get; internal set; }

		sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		// Drops every object, scene, asset and timer, resets time and input, and points the data
		// folder (PlayerPrefs, temporaryCachePath) at dataPath.
		public static void Reset(string dataPath)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			foreach (Object asset in assets.Values)
			{
				asset.destroyed = true;
			}
			objects.Clear();
			components.Clear();
			scenes.Clear();
			assets.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pending.Clear();
			building = 0;
			pendingLevel = null;
			inFrame = false;
			atEndOfFrame = false;
			QuitRequested = false;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.loadedLevelName = string.Empty;
			Application.isLoadingLevel = false;
			EngineHost.dataPath = Path.GetFullPath(dataPath);
			Directory.CreateDirectory(EngineHost.dataPath);
			Resources.ClearCache();
			PlayerPrefs.Load();
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// An asset for Resources.Load/LoadAll; a GameObject becomes a prefab (no messages, not found).
		public static void RegisterAsset(string path, Object asset)
		{
			if (asset is GameObject go)
			{
				MakeAsset(go);
			}
			assets[path] = asset;
		}

		// A GameObject that is an asset: children parented under it are assets too.
		public static GameObject NewPrefab(string name)
		{
			return new GameObject(name, true);
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		// One frame of 1/50 s: Start, FixedUpdate steps, Update, Invoke, coroutines, LateUpdate,
		// OnPreCull, OnGUI, end-of-frame coroutines, then Destroy and a requested scene load.
		public static void Frame()
		{
			inFrame = true;
			Time.frameCount++;
			// Simulated time moves a fixed 0.02 s on each call, whatever the wall clock does, so
			// realtimeSinceStartup counts frames rather than elapsed time. In Unity, both
			// deltaTime and realtimeSinceStartup follow the real time between frames.
			Time.realtime += FrameTime;
			Time.frameDelta = FrameTime * Time.timeScale;
			Time.now += Time.frameDelta;
			Input.NextFrame();
			Broadcast(null);
			while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + Epsilon)
			{
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Broadcast("FixedUpdate");
				Time.inFixedStep = false;
			}
			Broadcast("Update");
			RunInvokes();
			ResumeCoroutines();
			Broadcast("LateUpdate");
			foreach (Camera camera in Camera.allCameras)
			{
				foreach (Component c in camera.gameObject.components.ToArray())
				{
					if (Running(c) && c.started)
					{
						Send(c, "OnPreCull");
					}
				}
			}
			GUI.texts.Clear();
			// OnGUI is sent once per frame and with no GUI events. Unity calls it at least twice
			// per frame (layout and repaint) and again for each input event, so code in OnGUI runs
			// fewer times here than in Unity.
			Broadcast("OnGUI");
			atEndOfFrame = true;
			ResumeCoroutines();
			atEndOfFrame = false;
			while (destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			inFrame = false;
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevelNow(level);
			}
		}

		// OnApplicationQuit to every active object, then the scene is unloaded and PlayerPrefs saved.
		public static void Quit()
		{
			foreach (Component c in components.ToArray())
			{
				if (Live(c) && c.go.activeInHierarchy)
				{
					Send(c, "OnApplicationQuit");
				}
			}
			foreach (GameObject root in SceneRoots())
			{
				DestroyNow(root);
			}
			PlayerPrefs.Save();
		}

		// OnApplicationPause(paused) to every active object, as when the app goes to or leaves the background.
		public static void Pause(bool paused)
		{
			foreach (Component c in components.ToArray())
			{
				if (Live(c) && c.go.activeInHierarchy)
				{
					Send(c, "OnApplicationPause", paused);
				}
			}
		}

		public static void PressKey(KeyCode key)
		{
			Input.pressed.Add(key);
		}

		public static void HoldKey(KeyCode key, bool down)
		{
			if (down)
			{
				Input.held.Add(key);
			}
			else
			{
				Input.held.Remove(key);
			}
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input.mousePositionValue = position;
		}

		public static void SetMouseButton(int button, bool down)
		{
			Input.mouseHeld[button] = down;
		}

		// --- The scene ---

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		// Live scene objects (not assets, not destroyed), in creation order.
		internal static List<GameObject> SceneObjects()
		{
			return objects.FindAll(o => !o.destroyed && !o.isAsset);
		}

		internal static List<GameObject> SceneRoots()
		{
			return objects.FindAll(o => !o.destroyed && !o.isAsset && (object)o.transform.parent == null);
		}

		internal static bool TryGetAsset(string path, out Object asset)
		{
			return assets.TryGetValue(path, out asset) && !asset.destroyed;
		}

		internal static List<Object> AssetsUnder(string folder)
		{
			List<Object> found = new List<Object>();
			string prefix = folder.TrimEnd('/') + "/";
			foreach (KeyValuePair<string, Object> pair in assets)
			{
				if ((pair.Key.Equals(folder, StringComparison.OrdinalIgnoreCase) || pair.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) && !pair.Value.destroyed)
				{
					found.Add(pair.Value);
				}
			}
			return found;
		}

		internal static void MakeAsset(GameObject go)
		{
			go.isAsset = true;
			foreach (Transform child in go.transform.children)
			{
				MakeAsset(child.gameObject);
			}
		}

		static bool Live(Component c)
		{
			return !c.destroyed && (object)c.go != null && !c.go.isAsset && !c.go.dying;
		}

		static bool Enabled(Component c)
		{
			return !(c is Behaviour b) || b.enabled;
		}

		static bool Running(Component c)
		{
			return Live(c) && c.awoken && Enabled(c) && c.go.activeInHierarchy;
		}

		internal static void Added(Component c)
		{
			components.Add(c);
			if (!c.go.isAsset && c.go.activeInHierarchy)
			{
				if (building > 0)
				{
					pending.Add(c);
				}
				else
				{
					AwakeAndEnable(c);
				}
			}
		}

		static void AwakeAndEnable(Component c)
		{
			if (!Live(c) || !c.go.activeInHierarchy)
			{
				return;
			}
			if (!c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
				if (!Live(c) || !c.go.activeInHierarchy)
				{
					return;
				}
			}
			if (!c.enableSent && Enabled(c))
			{
				c.enableSent = true;
				Send(c, "OnEnable");
			}
		}

		// go has just become active in the hierarchy.
		internal static void Activate(GameObject go)
		{
			if (go.isAsset)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (building > 0)
				{
					pending.Add(c);
				}
				else
				{
					AwakeAndEnable(c);
				}
				if (go.destroyed || !go.activeInHierarchy)
				{
					return;
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelfValue)
				{
					Activate(child.gameObject);
				}
			}
		}

		// go has just become inactive in the hierarchy: OnDisable, and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.enableSent)
				{
					c.enableSent = false;
					Send(c, "OnDisable");
				}
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelfValue)
				{
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!Live(b) || !b.awoken || !b.go.activeInHierarchy)
			{
				return;
			}
			if (b.enabled && !b.enableSent)
			{
				b.enableSent = true;
				Send(b, "OnEnable");
			}
			else if (!b.enabled && b.enableSent)
			{
				b.enableSent = false;
				Send(b, "OnDisable");
			}
		}

		// Start (once, before the first Update) and then the message, to every running component.
		static void Broadcast(string message)
		{
			foreach (Component c in components.ToArray())
			{
				if (!Running(c))
				{
					continue;
				}
				if (!c.started)
				{
					if (message != null && message != "Update")
					{
						continue;
					}
					c.started = true;
					Send(c, "Start");
					if (!Running(c))
					{
						continue;
					}
				}
				if (message != null)
				{
					Send(c, message);
				}
			}
		}

		// --- Messages ---

		// A method of that name and argument count, public or not, declared by the object's class
		// or a base class below the engine's own.
		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			if (methods.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(AllInstance))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
					{
						found = m;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			methods[key] = found;
			return found;
		}

		// An exception thrown by the handler is logged and the loop goes on, as in Unity.
		static void Call(object target, MethodInfo method, object[] args)
		{
			try
			{
				object result = method.Invoke(target, args);
				// Any message handler that returns an IEnumerator is run as a coroutine, Update
				// and LateUpdate included. Unity does this for Start but logs an error when Update
				// is declared as a coroutine and does not run it.
				if (result is IEnumerator routine && target is MonoBehaviour mb)
				{
					StartCoroutine(mb, routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static void Send(object target, string message, params object[] args)
		{
			MethodInfo method = FindMethod(target.GetType(), message, args.Length);
			if (method != null)
			{
				Call(target, method, args);
			}
		}

		// Every component of an active object with a method of that name (taking nothing, or one
		// argument that gets its default); none is an error.
		internal static void SendMessage(GameObject go, string methodName)
		{
			bool received = false;
			if (go.activeInHierarchy)
			{
				foreach (Component c in go.components.ToArray())
				{
					MethodInfo method = FindMethod(c.GetType(), methodName, 0) ?? FindMethod(c.GetType(), methodName, 1);
					if (method != null)
					{
						received = true;
						ParameterInfo[] p = method.GetParameters();
						Call(c, method, p.Length == 0 ? new object[0] : new object[] { p[0].ParameterType.IsValueType ? Activator.CreateInstance(p[0].ParameterType) : null });
					}
				}
			}
			if (!received)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// --- Coroutines ---

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (mb.go.isAsset || !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(mb, routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines)
			{
				if (ReferenceEquals(co.owner, mb))
				{
					co.done = true;
				}
			}
		}

		// Runs the coroutine to its next wait; a yielded IEnumerator runs nested, at once.
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (co.stack.Count == 0)
				{
					co.done = true;
					foreach (Coroutine waiter in coroutines.ToArray())
					{
						if (!waiter.done && ReferenceEquals(waiter.wait, co) && Live(waiter.owner))
						{
							waiter.wait = null;
							Step(waiter);
						}
					}
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					continue;
				}
				object wait = top.Current;
				if (wait is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				if (wait is Coroutine other && other.done)
				{
					continue;
				}
				co.wait = wait;
				co.waitFrame = Time.frameCount;
				co.waitSetAtEndOfFrame = atEndOfFrame;
				if (wait is WaitForSeconds seconds)
				{
					co.resumeAt = Time.now + seconds.seconds;
				}
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			object wait = co.wait;
			if (wait is WaitForEndOfFrame)
			{
				return atEndOfFrame && !(co.waitFrame == Time.frameCount && co.waitSetAtEndOfFrame);
			}
			if (atEndOfFrame)
			{
				return false;
			}
			if (wait is Coroutine other)
			{
				return other.done;
			}
			if (co.waitFrame >= Time.frameCount)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.now + Epsilon >= co.resumeAt;
			}
			if (wait is WWW www)
			{
				return www.isDone;
			}
			return true;
		}

		static void ResumeCoroutines()
		{
			coroutines.RemoveAll(c => c.done);
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
				{
					continue;
				}
				if (!Live(co.owner) || !co.owner.go.activeInHierarchy)
				{
					co.done = true;
				}
				else if (Ready(co))
				{
					Step(co);
				}
			}
		}

		// --- Invoke ---

		internal static void Invoke(MonoBehaviour mb, string method, float time)
		{
			invokes.Add(new Invocation { target = mb, method = method, due = Time.now + time });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.target, mb) && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || Time.now + Epsilon < inv.due)
				{
					continue;
				}
				invokes.Remove(inv);
				MethodInfo method = FindMethod(inv.target.GetType(), inv.method, 0);
				if (method == null)
				{
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
				}
				else
				{
					Call(inv.target, method, new object[0]);
				}
			}
		}

		// --- Destroy ---

		internal static void QueueDestroy(Object obj)
		{
			destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				if (go.dying)
				{
					return;
				}
				Transform parent = go.transform.parent;
				DestroyTree(go);
				if ((object)parent != null)
				{
					parent.children.Remove(go.transform);
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
			}
			else if (obj is Component c)
			{
				if (c.enableSent)
				{
					c.enableSent = false;
					Send(c, "OnDisable");
				}
				if (c.awoken && !c.go.isAsset)
				{
					Send(c, "OnDestroy");
				}
				c.go.components.Remove(c);
				Drop(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		// OnDisable through the tree, then OnDestroy, children too.
		static void DestroyTree(GameObject go)
		{
			go.dying = true;
			foreach (Component c in go.components.ToArray())
			{
				if (c.enableSent)
				{
					c.enableSent = false;
					Send(c, "OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (!child.gameObject.dying)
				{
					DestroyTree(child.gameObject);
				}
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken && !c.destroyed && !go.isAsset)
				{
					Send(c, "OnDestroy");
				}
			}
			foreach (Component c in go.components)
			{
				Drop(c);
			}
			go.destroyed = true;
		}

		static void Drop(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb);
				CancelInvoke(mb, null);
			}
		}

		// --- Scenes ---

		internal static void LoadLevel(string name)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Application.isLoadingLevel = true;
			if (inFrame || building > 0)
			{
				pendingLevel = name;
			}
			else
			{
				LoadLevelNow(name);
			}
		}

		// Every root not kept by DontDestroyOnLoad goes, then the builder makes the scene. Awake and
		// OnEnable wait until the builder returns, so it can fill fields as a saved scene has them.
		static void LoadLevelNow(string name)
		{
			foreach (GameObject root in SceneRoots())
			{
				if (!root.keepOnLoad)
				{
					DestroyNow(root);
				}
			}
			Application.loadedLevelName = name;
			building++;
			try
			{
				scenes[name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				building--;
			}
			if (building == 0)
			{
				Component[] list = pending.ToArray();
				pending.Clear();
				foreach (Component c in list)
				{
					AwakeAndEnable(c);
				}
			}
			Application.isLoadingLevel = pendingLevel != null;
		}

		// --- Instantiate ---

		// A GameObject (or a component's GameObject) is copied with its children and components;
		// references to objects inside the copied tree point at the copies. Then Awake/OnEnable.
		internal static Object Clone(Object original)
		{
			if ((object)original == null || original.destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.go;
			if (source == null)
			{
				Object copy = (Object)NewLike(original);
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject root = CopyTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, map);
				}
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			if (root.activeSelfValue)
			{
				Activate(root);
			}
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.Attach(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					Component copy = (Component)NewLike(c);
					copy.go = go;
					go.components.Add(copy);
					components.Add(copy);
					map[c] = copy;
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.gameObject, go.transform, map);
			}
			return go;
		}

		static object NewLike(object o)
		{
			ConstructorInfo ctor = o.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(o.GetType());
		}

		// The fields of the object's own classes (not the engine's bookkeeping), except
		// [NonSerialized] ones and event handlers, which a copy does not take in Unity.
		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(AllInstance))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					object value;
					if (CopyValue(f.GetValue(source), map, f.GetValue(target) == null, out value))
					{
						f.SetValue(target, value);
					}
				}
			}
		}

		// Values and strings as they are, engine objects remapped into the copy, arrays, Lists and
		// the project's [Serializable] classes by value. Other references keep the new instance's
		// own value (as a field initializer made it) unless it has none.
		static bool CopyValue(object value, Dictionary<object, object> map, bool targetEmpty, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return true;
			}
			if (value is Object o)
			{
				if (map.TryGetValue(o, out object mapped))
				{
					result = mapped;
				}
				return true;
			}
			Type type = value.GetType();
			if (value is Array array && type.GetArrayRank() == 1)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					CopyValue(array.GetValue(i), map, true, out object element);
					copy.SetValue(element, i);
				}
				result = copy;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					CopyValue(item, map, true, out object element);
					copy.Add(element);
				}
				result = copy;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? string.Empty).StartsWith("System") && !map.ContainsKey(value))
			{
				object copy = NewLike(value);
				map[value] = copy;
				CopyFields(value, copy, map);
				map.Remove(value);
				result = copy;
				return true;
			}
			return targetEmpty;
		}
	}
}
