/*
 * Picks a random element from an array or list, throwing on null and returning the type default
 * when empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace EVDAFEN
{
	public static class RandomExtensions {

		public static T Choose<T>(T[] pArray)
		{
			if (pArray == null)
				throw new ArgumentNullException("pArray");
			if (pArray.Length == 0)
				return default(T);
			// The integer Random.Range excludes its upper bound, so indexes stay within
			// 0..Length-1.
			return pArray[UnityEngine.Random.Range(0, pArray.Length)];
		}

		public static T Choose<T>(IList<T> pList)
		{
			if (pList == null)
				throw new ArgumentNullException("pArray");
			if (pList.Count == 0)
				return default(T);
			return pList[UnityEngine.Random.Range(0, pList.Count)];
		}
	}
}
