using System;
using Quaravel.Localisation;
using UnityEngine;

/// <summary>
/// Drives the tk2dTextMesh on its object: the text (looked up from OriginalText when Localize is set,
/// or set directly), a colour and font entry of DynamicFontSettings, word wrapping, and the mirrored
/// layout of right-to-left cultures unless OverrideRightToLeft. Follows culture changes.
/// </summary>
public class DynamicFont : MonoBehaviour
{
	public enum WrapType
	{
		NoWrap,
		WordWrap
	}

	/// <summary>
	/// The text id (or, when Localize is off, the text) the font starts with; the text mesh's own
	/// text when left empty.
	/// </summary>
	public string OriginalText;
	public bool Localize = true;
	public int FontColor;
	public int SelectedEntry;
	public WrapType Wrapping;
	public float WrapWidth;
	public bool OverrideRightToLeft;
	/// <summary>
	/// Each refresh puts the font back at its starting local position before FontRefreshed.
	/// </summary>
	public bool ResetLocalPosition;
	public TextAlignment Alignment = TextAlignment.Left;

	public event Action FontRefreshed;

	[SerializeField]
	private TextAnchor _anchor = TextAnchor.MiddleLeft;

	private string _text = string.Empty;
	private bool _hasText;
	private bool _textFromKey;
	private tk2dTextMesh _textMesh;
	private float _meshScale = 1f;
	private Vector3 _originalLocalPosition;

	public static DynamicFontSettings Settings
	{
		get { return DynamicFontSettings.Instance; }
	}

	public string Text
	{
		get { return _text; }
		set
		{
			_text = value ?? string.Empty;
			_hasText = true;
			_textFromKey = false;
			Refresh();
		}
	}

	public TextAnchor Anchor
	{
		get { return _anchor; }
		set
		{
			_anchor = value;
			Refresh();
		}
	}

	private void Awake()
	{
		_originalLocalPosition = transform.localPosition;
		// A text set before the object first became active is kept.
		if (!_hasText)
		{
			if (string.IsNullOrEmpty(OriginalText))
			{
				OriginalText = GetTextMesh().text;
			}

			if (Localize && !string.IsNullOrEmpty(OriginalText))
			{
				SetNewLocalisedKey(OriginalText);
			}
			else
			{
				Text = OriginalText;
			}
		}
		this.RegisterCultureChangedEvent(LanguageChanged);
	}

	private void OnDestroy()
	{
		this.UnregisterCultureChangedEvent(LanguageChanged);
	}

	private void LanguageChanged(QuaravelCultureInfo pCulture)
	{
		if (Localize && _textFromKey)
		{
			_text = LocalisationManager.Instance.GetTextValue(OriginalText);
		}
		Refresh();
	}

	public void SetNewLocalisedKey(string pKey)
	{
		OriginalText = pKey;
		_text = LocalisationManager.Instance.GetTextValue(pKey);
		_hasText = true;
		_textFromKey = true;
		Refresh();
	}

	public tk2dTextMesh GetTextMesh()
	{
		if (_textMesh == null)
		{
			_textMesh = GetComponent<tk2dTextMesh>();
			if (_textMesh == null)
			{
				_textMesh = gameObject.AddComponent<tk2dTextMesh>();
			}
			// The size the mesh was given; font entries scale from it.
			_meshScale = _textMesh.scale.x;
		}
		return _textMesh;
	}

	public void Refresh()
	{
		tk2dTextMesh mesh = GetTextMesh();
		bool rightToLeft = !OverrideRightToLeft && LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft;

		string shown = _text;
		if (Wrapping == WrapType.WordWrap && WrapWidth > 0f)
		{
			shown = shown.WordWrap(mesh, WrapWidth);
		}
		if (rightToLeft)
		{
			shown = LocalisationManager.Instance.ConvertForRendering(shown);
		}

		mesh.text = shown;
		if (mesh.maxChars < shown.Length)
		{
			mesh.maxChars = shown.Length;
		}
		mesh.anchor = rightToLeft ? MirrorAnchor(_anchor) : _anchor;
		mesh.color = Settings.GetColor(FontColor);
		RefreshTextMesh(mesh, Settings.Entries[SelectedEntry], _meshScale);

		if (ResetLocalPosition)
		{
			transform.localPosition = _originalLocalPosition;
		}
		if (FontRefreshed != null)
		{
			FontRefreshed();
		}
	}

	/// <summary>
	/// Lays the mesh out again with the entry's font at the entry's scale times pScale.
	/// </summary>
	public static void RefreshTextMesh(tk2dTextMesh pMesh, DynamicFontSettings.Entry pEntry, float pScale)
	{
		if (pEntry.Font != null)
		{
			pMesh.font = pEntry.Font;
		}
		pMesh.scale = new Vector3(pEntry.Scale * pScale, pEntry.Scale * pScale, 1f);
		pMesh.Commit();
	}

	/// <summary>
	/// The text wrapped in the text mesh's inline colour code (^C and RRGGBBAA).
	/// </summary>
	public static string ColorText(string pText, Color pColor)
	{
		Color32 c = pColor;
		return string.Format("^C{0:X2}{1:X2}{2:X2}{3:X2}{4}", c.r, c.g, c.b, c.a, pText);
	}

	private static TextAnchor MirrorAnchor(TextAnchor pAnchor)
	{
		switch (pAnchor)
		{
			case TextAnchor.UpperLeft: return TextAnchor.UpperRight;
			case TextAnchor.UpperRight: return TextAnchor.UpperLeft;
			case TextAnchor.MiddleLeft: return TextAnchor.MiddleRight;
			case TextAnchor.MiddleRight: return TextAnchor.MiddleLeft;
			case TextAnchor.LowerLeft: return TextAnchor.LowerRight;
			case TextAnchor.LowerRight: return TextAnchor.LowerLeft;
			default: return pAnchor;
		}
	}
}
