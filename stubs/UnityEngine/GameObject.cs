// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// GameObject: components, activation, tags and layers, lookups by name and tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool isAsset;
		internal bool keepOnLoad;
		internal bool dying;
		readonly Transform _transform;

		public GameObject(string name) : this(name, false)
		{
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			EngineHost.Register(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		// The Unity 4 shortcut.
		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		/// <summary>
		/// Any string is taken as a tag here; Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = _transform.parent;
				return activeSelfValue && ((object)parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		// OnEnable/OnDisable run at once through the hierarchy; Awake on the first activation.
		public void SetActive(bool value)
		{
			if (value == activeSelfValue)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was && !now)
			{
				EngineHost.Deactivate(this);
			}
			else if (!was && now)
			{
				EngineHost.Activate(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			EngineHost.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
			{
				if (c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (c is T t)
				{
					found.Add(t);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		// Depth first from this object; inactive objects only when asked for.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<Component> all = new List<Component>();
			Collect(this, includeInactive, all);
			List<T> found = new List<T>();
			foreach (Component c in all)
			{
				if (c is T t)
				{
					found.Add(t);
				}
			}
			return found.ToArray();
		}

		static void Collect(GameObject go, bool includeInactive, List<Component> into)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			into.AddRange(go.components);
			foreach (Transform child in go.transform.children)
			{
				Collect(child.gameObject, includeInactive, into);
			}
		}

		public void SendMessage(string methodName)
		{
			EngineHost.SendMessage(this, methodName);
		}

		// Active scene objects, breadth first from the roots, so a root is found before a
		// deeper object of the same name.
		public static GameObject Find(string name)
		{
			Queue<GameObject> queue = new Queue<GameObject>(EngineHost.SceneRoots());
			while (queue.Count > 0)
			{
				GameObject go = queue.Dequeue();
				if (!go.activeSelfValue)
				{
					continue;
				}
				// Only the whole name is compared, so a path such as "Parent/Child" matches
				// nothing unless an object has exactly that name; Unity walks such a path down the
				// hierarchy.
				if (go.name == name)
				{
					return go;
				}
				foreach (Transform child in go.transform.children)
				{
					queue.Enqueue(child.gameObject);
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				// A tag that is not defined just yields an empty array here, where Unity throws.
				if (go.activeInHierarchy && go.tag == tag)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}
