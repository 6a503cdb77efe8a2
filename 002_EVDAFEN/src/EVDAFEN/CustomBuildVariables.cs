using System;
using System.Reflection;
using UnityEngine;
using EVDAFEN.JSON;

namespace EVDAFEN
{
	/// <summary>
	/// Build settings read once from the settings file Resources/BuildVariables (a JSON object).
	/// Each public field of T takes the value of the key with its name; a field without a key keeps
	/// its default.
	/// </summary>
	public abstract class CustomBuildVariables<T> where T : CustomBuildVariables<T>, new()
	{
		public const string ResourcePath = "BuildVariables";

		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new T();
					TextAsset file = Resources.Load(ResourcePath) as TextAsset;
					if (file == null)
					{
						Debug.LogError("Build variables not found: Resources/" + ResourcePath);
					}
					else
					{
						_instance.Load(JValue.Decode(file.text));
					}
				}
				return _instance;
			}
		}

		private void Load(JValue pSettings)
		{
			foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!pSettings.ContainsKey(field.Name))
				{
					continue;
				}
				JValue value = pSettings[field.Name];
				if (field.FieldType.IsEnum)
				{
					field.SetValue(this, Enum.Parse(field.FieldType, (string)value));
				}
				else if (field.FieldType == typeof(int))
				{
					field.SetValue(this, (int)value);
				}
				else if (field.FieldType == typeof(bool))
				{
					field.SetValue(this, (bool)value);
				}
				else
				{
					field.SetValue(this, (string)value);
				}
			}
		}
	}
}
