// Stand-in for the Prime31 Facebook plugin (Prime31.Facebook, HTTPVerb, Prime31.Utils): there is no session,
// so every Graph request fails; logObject logs what it is given.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		/// <summary>
		/// Calls back with an error and no result.
		/// </summary>
		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook: graph request " + httpMethod + " " + graphPath + " failed: no session");
			if (completionHandler != null)
			{
				completionHandler("No Facebook session", null);
			}
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			IEnumerable items = obj as IEnumerable;
			if (items == null || obj is string)
			{
				Debug.Log(obj == null ? "null" : obj.ToString());
				return;
			}

			List<string> texts = new List<string>();
			foreach (object item in items)
			{
				texts.Add(item == null ? "null" : item.ToString());
			}
			Debug.Log("[" + string.Join(", ", texts) + "]");
		}
	}
}
