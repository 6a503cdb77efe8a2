/*
 * Draws a clickable debug menu button whose left-aligned text and bold right-aligned description
 * share one rectangle, with both styles scaled through StylePair.
 */
using System;
using UnityEngine;

namespace Quaravel.DebugTools
{	
	internal class MCButton : MenuComponent
	{
		public MCButton (string pText)
		{
			Settings.Text = pText;

			Height = 150;

			GUIStyle normal = new GUIStyle ();
			normal.normal.background = GetPixel (255);
			normal.hover.background = GetPixel (240);
			normal.normal.textColor = normal.hover.textColor = GetColor (102);
			normal.fontSize = 28;
			normal.alignment = TextAnchor.MiddleLeft;
			normal.padding = new RectOffset (24, 24, 24, 24);
			_baseStyle = new StylePair (normal);

			// Clearing the backgrounds keeps the description label from painting over the button
			// drawn beneath it.
			normal.normal.background = normal.hover.background = null;
			normal.fontSize = 34;
			normal.fontStyle = FontStyle.Bold;
			normal.alignment = TextAnchor.MiddleRight;
			_descriptionStyle = new StylePair (normal);
		}

		#region Component
		internal override MenuComponentType Type {
			get {
				return MenuComponentType.Button;
			}
		}

		public override int Draw (float pScale, Vector2 pOffset)
		{
			// The base height sizes both rectangles, so the label lies exactly on top of the
			// button.
			int baseHeight = base.Draw (pScale, pOffset);
			Rect sizeRect = GetRect (pOffset, baseHeight);

			// GUI.Button returns true on the GUI pass where the click happens, so OnClick fires
			// once per click.
			if (GUI.Button (sizeRect, Settings.Text, _baseStyle.GetStyle (pScale))) {
				OnClick();
			}

			GUI.Label (GetRect (pOffset, baseHeight), Settings.Description, _descriptionStyle.GetStyle (pScale));

			return baseHeight;
		}
		#endregion

		protected StylePair _descriptionStyle;
	}
}
