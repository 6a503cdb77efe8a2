/*
 * Bottom bar of a menu: an 80-unit row with white italic centred text on a teal fill, whose Draw
 * scales the height and paints the label across the full screen width.
 */
using UnityEngine;

namespace Quaravel.DebugTools
{
	class MCFooter : MenuComponent
	{
		internal static int DefaultHeight = 80;
		internal override MenuComponentType Type { get { return MenuComponentType.Footer; } }
		
		public MCFooter(string pText)
		{
			Settings.Text = pText;

			Height = DefaultHeight;

			var buttonStyle = new GUIStyle()
			{
				normal = {
					background = GetPixel(64, 166, 155),
					textColor = GetColor(255), 
				},
				hover = { 
					background = GetPixel(64, 166, 155),
					textColor = GetColor(255) 
				},
				fontSize = 38,
				fontStyle = FontStyle.Italic,
				alignment = TextAnchor.MiddleCenter,
			};

			_baseStyle = new StylePair(buttonStyle);
		}

		public override int Draw(float pScale, Vector2 pOffset)
		{
			int calculatedHeight = base.Draw(pScale, pOffset);

			GUI.color = Color.white;

			var currentStyle = _baseStyle.GetStyle(pScale);
			// Writes the teal into the single pixel of the style's background and uploads it with
			// Apply on every draw, before the label uses it.
			currentStyle.normal.background.SetPixel(0, 0, GetColor(64, 166, 155));
			currentStyle.normal.background.Apply();

			GUI.Label(GetRect(pOffset, calculatedHeight), Settings.Text, currentStyle);

			return calculatedHeight;
		}
	}
}
