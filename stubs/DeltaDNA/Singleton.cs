// Stand-in for the DeltaDNA analytics SDK (namespace Quaravel.DeltaDNA as its callers name it): one shared
// component per type, on its own object that survives scene loads.
using UnityEngine;

namespace Quaravel.DeltaDNA
{
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					var gameObject = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(gameObject);
					_instance = gameObject.AddComponent<T>();
				}
				return _instance;
			}
		}
	}
}
