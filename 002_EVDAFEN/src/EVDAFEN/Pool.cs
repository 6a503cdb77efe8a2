using System;
using System.Collections.Generic;

namespace EVDAFEN
{
	/// <summary>
	/// Keeps recycled objects for reuse. The factory makes pSize objects up front; when the pool is
	/// empty it makes more only if pCanGrow is set.
	/// </summary>
	public class Pool<T> : IPool<T>
	{
		private Func<T> _factory;
		private bool _canGrow;
		private Stack<T> _free = new Stack<T>();
		private int _taken;

		public Pool(Func<T> pFactory, int pSize, bool pCanGrow)
		{
			_factory = pFactory;
			_canGrow = pCanGrow;
			for (int i = 0; i < pSize; i++)
			{
				_free.Push(pFactory());
			}
		}

		public T Take()
		{
			if (!CanTake)
			{
				throw new InvalidOperationException("Pool is empty");
			}
			_taken++;
			return IsEmpty ? _factory() : _free.Pop();
		}

		public void Recycle(T pObject)
		{
			_taken--;
			_free.Push(pObject);
		}

		/// <summary>
		/// Objects taken and not yet recycled.
		/// </summary>
		public int Balance { get { return _taken; } }

		/// <summary>
		/// Objects waiting in the pool.
		/// </summary>
		public int Count { get { return _free.Count; } }

		public bool IsEmpty { get { return _free.Count == 0; } }

		public bool CanTake { get { return _canGrow || !IsEmpty; } }
	}
}
