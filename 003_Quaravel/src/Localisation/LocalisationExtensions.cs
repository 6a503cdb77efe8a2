using System;
using System.Text;
using Quaravel.Localisation;
using UnityEngine;

/// <summary>
/// Localisation extension methods. They are in the global namespace because they are called from
/// files that use no localisation namespace.
/// </summary>
public static class LocalisationExtensions
{
	/// <summary>
	/// Calls pHandler with the new culture whenever LocalisationManager.ChangeCulture runs, until it is
	/// unregistered or its owner is destroyed.
	/// </summary>
	public static void RegisterCultureChangedEvent(this MonoBehaviour pOwner, Action<QuaravelCultureInfo> pHandler, LocalisationManager.Priority pPriority = LocalisationManager.Priority.Medium)
	{
		LocalisationManager.Instance.AddCultureChangedHandler(pOwner, pHandler, pPriority);
	}

	public static void UnregisterCultureChangedEvent(this MonoBehaviour pOwner, Action<QuaravelCultureInfo> pHandler)
	{
		LocalisationManager.Instance.RemoveCultureChangedHandler(pOwner, pHandler);
	}

	public static string Localise(this string pKey, params object[] pArgs)
	{
		return LocalisationManager.Instance.GetTextValue(pKey, pArgs);
	}

	public static LocalisedString Localize(this string pKey)
	{
		return new LocalisedString(LocalisationManager.Instance.GetTextValue(pKey));
	}

	/// <summary>
	/// Breaks the text into lines no wider than pWidth as the text mesh measures them.
	/// </summary>
	public static string WordWrap(this string pText, tk2dTextMesh pMesh, float pWidth)
	{
		return EVDAFEN.tk2dExtensions.GetWordWrappedString(pText, pMesh, pWidth, -1);
	}

	/// <summary>
	/// Breaks the text into lines no wider than pWidth, measuring with pMeasure; a word wider than a
	/// line keeps a line of its own.
	/// </summary>
	public static string WordWrap(this string pText, float pWidth, Func<string, float> pMeasure)
	{
		StringBuilder output = new StringBuilder(pText.Length + 10);
		string[] paragraphs = pText.Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			if (p > 0)
			{
				output.Append('\n');
			}

			string line = string.Empty;
			foreach (string word in paragraphs[p].Split(' '))
			{
				string candidate = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && pMeasure(candidate) > pWidth)
				{
					output.Append(line).Append('\n');
					line = word;
				}
				else
				{
					line = candidate;
				}
			}
			output.Append(line);
		}
		return output.ToString();
	}
}
