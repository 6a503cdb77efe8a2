using System;
using UnityEngine;

/// <summary>
/// The text colours and font entries that DynamicFont components pick by index; the asset is loaded
/// from Resources as "DynamicFontSettings", else these defaults hold.
/// </summary>
public class DynamicFontSettings : ScriptableObject
{
	[Serializable]
	public class Entry
	{
		public tk2dFontData Font;
		public float Scale = 1f;
	}

	private static DynamicFontSettings _instance;

	public static DynamicFontSettings Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (DynamicFontSettings)Resources.Load("DynamicFontSettings", typeof(DynamicFontSettings));
				if (_instance == null)
				{
					_instance = ScriptableObject.CreateInstance<DynamicFontSettings>();
				}
			}
			return _instance;
		}
	}

	// 0 normal, 1 dimmed, 2 the player's own name, 3 selected or highlighted.
	public Color[] Colors = new Color[] { Color.white, new Color(0.7f, 0.8f, 0.9f, 1f), new Color(1f, 0.85f, 0.2f, 1f), new Color(1f, 0.55f, 0.1f, 1f) };

	public Entry[] Entries = new Entry[] { new Entry() };

	public Color GetColor(int pIndex)
	{
		return Colors[pIndex];
	}
}
