/*
 * Row 150 units high with left-aligned grey text on white; when a texture is set, it is drawn at
 * the row's right edge.
 */
using UnityEngine;

namespace Quaravel.DebugTools
{
	class MCImage : MenuComponent
	{
		public MCImage(string pText) : base()
		{
			Settings.Text = pText;
			
			Height = 150;
			
			var buttonStyle = new GUIStyle()
			{
				normal = {
					background = GetPixel(255, 255, 255),
					textColor = GetColor(200), 
				},
				hover = {
					background = GetPixel(240) , 
					textColor = GetColor(200),
				},
				fontSize = 28,
				padding = new RectOffset(24, 24, 24, 24),
				alignment = TextAnchor.MiddleLeft,
				fontStyle = FontStyle.Normal,
			};
			
			_baseStyle = new StylePair(buttonStyle);
		}
		
		internal override MenuComponentType Type { get { return MenuComponentType.Image; } }
		
		public override int Draw (float pScale, Vector2 pOffset)
		{
			int calculatedHeight = base.Draw (pScale, pOffset);

			GUI.Label(GetRect(pOffset, calculatedHeight), Settings.Text, _baseStyle.GetStyle(pScale));

			if (Settings.Texture != null) {
				var imageRect = GetRect(pOffset, calculatedHeight);
				// The square's side is 98% of the scaled row height, e.g. 150 at scale 1 gives
				// 147. x moves so the square ends at the right edge, and y is unchanged, so it
				// sits at the top.
				var imageSize = imageRect.height * 0.98f;
				imageRect.x += imageRect.width - (imageSize);
				imageRect.width = imageSize;
				imageRect.height = imageRect.height * 0.98f;
				
				GUI.DrawTexture(imageRect, Settings.Texture);
			}

			return calculatedHeight;
		}
	}
}
