/*
 * Creates one GameObject on first use, marks it DontDestroyOnLoad so it outlives scene loads, and
 * hands out components on it. A component is added the first time its type is requested and reused
 * afterwards.
 */
using UnityEngine;

namespace Quaravel
{
	internal static class GameObjectManager 
	{
		private static GameObject _gameObject = null;

		private static GameObject GetGameObject()
		{
			// Unity's overloaded == also treats a destroyed object as null, so a holder that was
			// destroyed is recreated here.
			if (_gameObject == null)
			{
				_gameObject = new GameObject("_SoldeNo");
				GameObject.DontDestroyOnLoad(_gameObject);
			}
			return _gameObject;
		}

		public static TComponent Get<TComponent>() where TComponent : Component
		{
			var gameObject = GetGameObject();
			var component = gameObject.GetComponent<TComponent>();

			if (component == null)
			{
				component = gameObject.AddComponent<TComponent>();
			}
			
			return component;
		}
	}

}
