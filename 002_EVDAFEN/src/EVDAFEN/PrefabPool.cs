using UnityEngine;

namespace EVDAFEN
{
	/// <summary>
	/// A pool of copies of a prefab component. Copies are active while taken and inactive while
	/// they wait in the pool.
	/// </summary>
	public class PrefabPool : IPool<Component>
	{
		private Pool<Component> _pool;

		public PrefabPool(Component pPrefab, int pSize)
		{
			_pool = new Pool<Component>(() =>
			{
				Component copy = (Component)Object.Instantiate(pPrefab);
				copy.gameObject.SetActive(false);
				return copy;
			}, pSize, true);
		}

		public Component Take()
		{
			Component copy = _pool.Take();
			copy.gameObject.SetActive(true);
			return copy;
		}

		public void Recycle(Component pObject)
		{
			pObject.gameObject.SetActive(false);
			_pool.Recycle(pObject);
		}

		public int Balance { get { return _pool.Balance; } }
		public int Count { get { return _pool.Count; } }
		public bool IsEmpty { get { return _pool.IsEmpty; } }
		public bool CanTake { get { return _pool.CanTake; } }
	}
}
