// Stand-in for the Unity engine (UnityEngine): plain, runs the project's code on a desktop; draws nothing.
// Components and scripts: Component, Behaviour, MonoBehaviour (coroutines, Invoke), ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		// Engine bookkeeping: never copied by Instantiate.
		internal GameObject go;
		internal bool awoken;
		internal bool enableSent;
		internal bool started;

		public GameObject gameObject
		{
			get { return go; }
		}

		public Transform transform
		{
			get { return go.transform; }
		}

		public override string name
		{
			get { return (object)go != null ? go.name : base.name; }
			set
			{
				if ((object)go != null)
				{
					go.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		// The Unity 4 shortcut.
		public Renderer renderer
		{
			get { return go.GetComponent<Renderer>(); }
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			go.SendMessage(methodName);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					EngineHost.EnabledChanged(this);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// The first step runs at once; the rest follow the frame loop.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.Invoke(this, methodName, time);
		}

		public void CancelInvoke()
		{
			EngineHost.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.CancelInvoke(this, methodName);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T so = (T)Activator.CreateInstance(typeof(T), true);
			EngineHost.Send(so, "Awake");
			EngineHost.Send(so, "OnEnable");
			return so;
		}
	}
}
