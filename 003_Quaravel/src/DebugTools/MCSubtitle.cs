/*
 * Section heading row 100 units high with white left-aligned text on a dark fill; the base Draw
 * runs the draw callback before the text is drawn, so the callback can change the label.
 */
using UnityEngine;

namespace Quaravel.DebugTools
{
	class MCSubtitle : MenuComponent
	{
		public MCSubtitle(string pText) : base()
		{
			Settings.Text = pText;

			Height = 100;

			var buttonStyle = new GUIStyle()
			{
				normal = {
					background = GetPixel(22, 30, 36),
					textColor = GetColor(255), 
				},
				hover = {
					background = GetPixel(22, 30, 36),
					textColor = GetColor(255) 
				},
				fontSize = 38,
				padding = new RectOffset(24, 24, 24, 24),
				alignment = TextAnchor.MiddleLeft,
			};
			
			_baseStyle = new StylePair(buttonStyle);
		}
		
		internal override MenuComponentType Type { get { return MenuComponentType.Subtitle; } }
		
		public override int Draw (float pScale, Vector2 pOffset)
		{
			int calculatedHeight = base.Draw (pScale, pOffset);
			
			GUI.Label(GetRect(pOffset, calculatedHeight), Settings.Text, _baseStyle.GetStyle(pScale));
			
			return calculatedHeight;
		}
	}
}
