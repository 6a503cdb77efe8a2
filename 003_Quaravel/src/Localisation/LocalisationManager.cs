using System;
using System.Collections.Generic;
using System.Linq;
using EVDAFEN;
using UnityEngine;

namespace Quaravel.Localisation
{
	/// <summary>
	/// Texts by id and the culture they are shown in. The texts are those of EVDAFEN.LanguageManager
	/// (Resources "Languages/&lt;id&gt;"); a missing id gives "***id***" as it does.
	/// </summary>
	public class LocalisationManager
	{
		/// <summary>
		/// Order of the culture-changed handlers: Medium ones run before LOW ones, so screens that
		/// register with LOW rebuild after their texts have refreshed.
		/// </summary>
		public enum Priority
		{
			LOW,
			Medium
		}

		private class CultureChangedHandler
		{
			public MonoBehaviour Owner;
			public Action<QuaravelCultureInfo> Callback;
			public Priority Priority;
		}

		// LanguageManager's own fallback language: the texts it shows when the primary one has no file.
		private const string FallbackLanguageId = "en";

		private static LocalisationManager _instance;

		private readonly List<CultureChangedHandler> _handlers = new List<CultureChangedHandler>();
		private List<QuaravelCultureInfo> _supportedCultures;
		private QuaravelCultureInfo _loadedCulture;
		private string _loadedForLanguageId;

		public static LocalisationManager Instance
		{
			get { return _instance ?? (_instance = new LocalisationManager()); }
		}

		public string GetTextValue(string pKey, params object[] pArgs)
		{
			return LanguageManager.Instance.GetText(pKey, pArgs);
		}

		/// <summary>
		/// The culture whose texts are shown: the primary language, or the fallback when the primary
		/// one has no file.
		/// </summary>
		public QuaravelCultureInfo CurrentlyLoadedCulture
		{
			get
			{
				LanguageManager languages = LanguageManager.Instance;
				if (_loadedCulture == null || _loadedForLanguageId != languages.PrimaryLanguageId)
				{
					_loadedForLanguageId = languages.PrimaryLanguageId;
					_loadedCulture = new QuaravelCultureInfo(languages.TryLoadLanguage(_loadedForLanguageId) ? _loadedForLanguageId : FallbackLanguageId);
				}
				return _loadedCulture;
			}
		}

		/// <summary>
		/// Every language that LanguageManager knows and finds a file for.
		/// </summary>
		public IEnumerable<QuaravelCultureInfo> AllSupportedCultures
		{
			get
			{
				if (_supportedCultures == null)
				{
					_supportedCultures = new List<QuaravelCultureInfo>();
					List<string> codes = new List<string>();
					foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
					{
						string code = LanguageManager.GetIso639Code(language);
						if (code.Length > 0 && !codes.Contains(code) && LanguageManager.Instance.TryLoadLanguage(code))
						{
							codes.Add(code);
							_supportedCultures.Add(new QuaravelCultureInfo(code));
						}
					}
				}
				return _supportedCultures;
			}
		}

		public void ChangeCulture(QuaravelCultureInfo pCulture)
		{
			LanguageManager.Instance.PrimaryLanguageId = pCulture.LanguageCode;
			QuaravelCultureInfo culture = CurrentlyLoadedCulture;

			// Handlers may register or unregister others while they run, so a copy is walked (in
			// registration order within a priority).
			List<CultureChangedHandler> handlers = _handlers.OrderByDescending(h => h.Priority).ToList();
			foreach (CultureChangedHandler handler in handlers)
			{
				if (!_handlers.Contains(handler))
				{
					continue;
				}
				if (handler.Owner == null)
				{
					// The owner was destroyed without unregistering.
					_handlers.Remove(handler);
					continue;
				}
				handler.Callback(culture);
			}
		}

		/// <summary>
		/// Puts text in the order a left-to-right renderer shows right-to-left text: each line reversed.
		/// </summary>
		public string ConvertForRendering(string pText)
		{
			if (string.IsNullOrEmpty(pText))
			{
				return pText;
			}

			string[] lines = pText.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				char[] chars = lines[i].ToCharArray();
				Array.Reverse(chars);
				lines[i] = new string(chars);
			}
			return string.Join("\n", lines);
		}

		internal void AddCultureChangedHandler(MonoBehaviour pOwner, Action<QuaravelCultureInfo> pCallback, Priority pPriority)
		{
			_handlers.Add(new CultureChangedHandler { Owner = pOwner, Callback = pCallback, Priority = pPriority });
		}

		internal void RemoveCultureChangedHandler(MonoBehaviour pOwner, Action<QuaravelCultureInfo> pCallback)
		{
			_handlers.RemoveAll(h => (object)h.Owner == pOwner && h.Callback == pCallback);
		}
	}
}
