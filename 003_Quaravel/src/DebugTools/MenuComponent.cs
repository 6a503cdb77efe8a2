/*
 * Base for every menu row. Each row keeps an unscaled Height and its ComponentSettings, and Draw
 * runs the draw callback and returns the pixel height round(Height × scale), which Menu adds up to
 * stack rows. Shared helpers turn 0–255 values into colours, cached 1×1 textures and full-width
 * rects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Quaravel.DebugTools
{
	abstract class MenuComponent
	{
		internal abstract MenuComponentType Type { get; }

		/// <summary>
		/// Static, so each colour's 1×1 texture is made once and shared by every component.
		/// </summary>
		private static Dictionary<Color, Texture2D> _textureDictionary = new Dictionary<Color, Texture2D>();
		public ComponentSettings Settings = new ComponentSettings();

		public float Height;
		public Action<ComponentSettings> OnDrawCallback;
		public Action OnClickCallback;
		public bool CanInteract = true;

		public float Width { get { return Screen.width; } }

		protected StylePair _baseStyle;
		
		protected MenuComponent() {}

		internal virtual void Destroy()
		{
			OnDrawCallback = null;
			_baseStyle = null;
		}

		public virtual int Draw(float pScale, Vector2 pOffset)
		{
			if(OnDrawCallback != null)
			{
				OnDrawCallback(Settings);
			}
			// Mathf.RoundToInt rounds halves to even, e.g. 150 × 1.25 = 187.5 gives 188.
			return Mathf.RoundToInt(Height * pScale);
		}

		protected virtual void OnClick()
		{
			if(CanInteract && OnClickCallback != null)
			{
				OnClickCallback();
			}
		}

		public Color GetColor(int grey) { return GetColor(grey, grey, grey); }
		public Color GetColor(int r, int g, int b)
		{
			// E.g. grey 102 gives 0.4 on each channel, with alpha 1.
			return new Color (r/255f, g/255f, b/255f, 1);
		}

		public Texture2D GetPixel(int grey) { return GetPixel(grey, grey, grey); }
		public Texture2D GetPixel(int r, int g, int b)
		{
			Color color = GetColor (r, g, b);
			Texture2D result = null;
			if(!_textureDictionary.ContainsKey(color))
			{
				result = new Texture2D(1, 1, TextureFormat.RGB24, false);
				result.filterMode = FilterMode.Point;
				result.SetPixel(0,0,color);
				result.Apply();

				_textureDictionary.Add(color, result);
			}
			else
			{
				result = _textureDictionary[color];
			}

			return result;
		}

		protected Rect GetRect(Vector2 pOffset, int pHeight)
		{
			return new Rect(pOffset.x, pOffset.y, Width, pHeight);
		}
	}
}
