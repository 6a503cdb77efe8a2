/*
 * Keeps the tk2dTextMesh on its object showing the stored text, anchor and colour. Awake, each
 * property setter and every culture change call Apply, which rewrites the whole mesh. Apply adds a
 * mesh if there is none and reverses each line while the loaded culture is right-to-left.
 */
using UnityEngine;

namespace Quaravel.Localisation
{
	/// <summary>
	/// Shows a text as given (not looked up) on the tk2dTextMesh of its object, converted for
	/// rendering while the loaded culture is right-to-left.
	/// </summary>
	public class DynamicFont : MonoBehaviour
	{
		public TextAlignment Alignment = TextAlignment.Left;

		[SerializeField]
		private string _textToRender = string.Empty;
		[SerializeField]
		private TextAnchor _anchor = TextAnchor.UpperLeft;
		[SerializeField]
		private Color _textColor = Color.white;

		public string TextToRender
		{
			get { return _textToRender; }
			// Null is stored as empty, so Apply can always read the text's Length.
			set { _textToRender = value ?? string.Empty; Apply(); }
		}

		public TextAnchor Anchor
		{
			get { return _anchor; }
			set { _anchor = value; Apply(); }
		}

		public Color TextColor
		{
			get { return _textColor; }
			set { _textColor = value; Apply(); }
		}

		private void Awake()
		{
			Apply();
			// ChangeCulture also drops this handler once the owner is destroyed.
			this.RegisterCultureChangedEvent(LanguageChanged);
		}

		private void OnDestroy()
		{
			this.UnregisterCultureChangedEvent(LanguageChanged);
		}

		private void LanguageChanged(QuaravelCultureInfo pCulture)
		{
			Apply();
		}

		private void Apply()
		{
			tk2dTextMesh mesh = GetComponent<tk2dTextMesh>();
			if (mesh == null)
			{
				mesh = gameObject.AddComponent<tk2dTextMesh>();
			}

			LocalisationManager localisation = LocalisationManager.Instance;
			string shown = localisation.CurrentlyLoadedCulture.IsRightToLeft ? localisation.ConvertForRendering(_textToRender) : _textToRender;
			mesh.text = shown;
			// maxChars only grows, so a later shorter text keeps the larger capacity.
			if (mesh.maxChars < shown.Length)
			{
				mesh.maxChars = shown.Length;
			}
			mesh.anchor = _anchor;
			mesh.color = _textColor;
			mesh.Commit();
		}
	}
}
