// Stand-in for 2D Toolkit (tk2d): plain, draws nothing. Text meshes keep text, colour, scale and
// anchor; Commit applies the text, giving the object's MeshRenderer local bounds measured from the
// font's character advances, kerning and line height.
using System.Collections.Generic;
using UnityEngine;

public class tk2dFontChar
{
	public float advance;
}

public class tk2dFontKerning
{
	public int c0;
	public int c1;
	public float amount;
}

public class tk2dFontData : MonoBehaviour
{
	public float lineHeight = 1f;
	public bool useDictionary;
	public Dictionary<int, tk2dFontChar> charDict = new Dictionary<int, tk2dFontChar>();
	public tk2dFontChar[] chars = new tk2dFontChar[0];
	public tk2dFontKerning[] kerning = new tk2dFontKerning[0];

	internal tk2dFontChar GetChar(int c)
	{
		tk2dFontChar fontChar;
		if (useDictionary)
		{
			return charDict.TryGetValue(c, out fontChar) ? fontChar : null;
		}
		return c < chars.Length ? chars[c] : null;
	}

	internal float GetKerningAmount(int c0, int c1)
	{
		foreach (tk2dFontKerning pair in kerning)
		{
			if (pair.c0 == c0 && pair.c1 == c1)
			{
				return pair.amount;
			}
		}
		return 0f;
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	string _text = string.Empty;
	string _committedText = string.Empty;
	tk2dFontData _font;
	Color _color = Color.white;
	Vector3 _scale = Vector3.one;
	TextAnchor _anchor = TextAnchor.LowerLeft;
	float _spacing;
	int _maxChars = 16;

	public string text
	{
		get { return _text; }
		set { _text = value ?? string.Empty; }
	}

	public tk2dFontData font
	{
		get { return _font; }
		set { _font = value; Build(); }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; Build(); }
	}

	public TextAnchor anchor
	{
		get { return _anchor; }
		set { _anchor = value; Build(); }
	}

	public float Spacing
	{
		get { return _spacing; }
		set { _spacing = value; Build(); }
	}

	// Characters past this count are not shown.
	public int maxChars
	{
		get { return _maxChars; }
		set { _maxChars = value; Build(); }
	}

	public void Commit()
	{
		_committedText = _text;
		Build();
	}

	// The font is built for this camera setup, so one font unit is one world unit.
	public void MakePixelPerfect()
	{
		scale = new Vector3(Mathf.Sign(_scale.x), Mathf.Sign(_scale.y), Mathf.Sign(_scale.z));
	}

	public float GetStringLength(string s)
	{
		return GetEstimatedMeshBoundsForString(s).size.x;
	}

	// Local bounds the mesh would have showing s.
	public Bounds GetEstimatedMeshBoundsForString(string s)
	{
		if (s.Length > _maxChars)
		{
			s = s.Substring(0, _maxChars);
		}
		string[] lines = s.Split('\n');
		float width = 0f;
		foreach (string line in lines)
		{
			width = Mathf.Max(width, LineWidth(line));
		}
		float height = _font != null && s.Length > 0 ? lines.Length * _font.lineHeight : 0f;
		Vector3 size = new Vector3(width * Mathf.Abs(_scale.x), height * Mathf.Abs(_scale.y), 0f);
		Vector3 center = Vector3.zero;
		switch (_anchor)
		{
			case TextAnchor.UpperLeft: case TextAnchor.MiddleLeft: case TextAnchor.LowerLeft:
				center.x = size.x / 2f; break;
			case TextAnchor.UpperRight: case TextAnchor.MiddleRight: case TextAnchor.LowerRight:
				center.x = -size.x / 2f; break;
		}
		switch (_anchor)
		{
			case TextAnchor.UpperLeft: case TextAnchor.UpperCenter: case TextAnchor.UpperRight:
				center.y = -size.y / 2f; break;
			case TextAnchor.LowerLeft: case TextAnchor.LowerCenter: case TextAnchor.LowerRight:
				center.y = size.y / 2f; break;
		}
		return new Bounds(center, size);
	}

	float LineWidth(string line)
	{
		float width = 0f;
		if (_font == null)
		{
			return width;
		}
		for (int i = 0; i < line.Length; i++)
		{
			tk2dFontChar fontChar = _font.GetChar(line[i]);
			if (fontChar == null)
			{
				continue;
			}
			width += fontChar.advance + _spacing;
			if (i < line.Length - 1)
			{
				width += _font.GetKerningAmount(line[i], line[i + 1]);
			}
		}
		return width;
	}

	void Build()
	{
		Renderer renderer = GetComponent<Renderer>();
		if (renderer == null)
		{
			renderer = gameObject.AddComponent<MeshRenderer>();
		}
		renderer.localBounds = GetEstimatedMeshBoundsForString(_committedText);
	}

	protected virtual void Awake()
	{
		// A text mesh built in a scene shows its text from the start.
		Commit();
	}
}
