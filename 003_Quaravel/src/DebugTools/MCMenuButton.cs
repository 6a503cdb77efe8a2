/*
 * Button row that links to a submenu and draws an optional icon and a bold ">" at the right. Menu
 * reads Link to find and remove the rows of a deleted submenu.
 */
using UnityEngine;

namespace Quaravel.DebugTools
{
	class MCMenuButton : MCButton
	{
		private Menu _link;
		private StylePair _arrowStyle;
		
		public MCMenuButton(string pText, Menu pLink) : base(pText)
		{
			Settings.Text = pText;
			_link = pLink;

			Height = 150;
			
			var buttonStyle = new GUIStyle()
			{
				normal = { 
					textColor = GetColor(102) 
				},
				hover = {
					textColor = GetColor(102) 
				},
				fontSize = 40,
				alignment = TextAnchor.MiddleRight,
				fontStyle = FontStyle.Bold,
				padding = new RectOffset(24, 24, 24, 24),
			};

			_arrowStyle = new StylePair(buttonStyle);
		}

		public Menu Link { get { return _link; } }
		
		internal override void Destroy()
		{
			_link = null;
			
			base.Destroy();
		}
		
		public override int Draw(float pScale, Vector2 pOffset)
		{
			int calculatedHeight = base.Draw (pScale, pOffset);
			
			if(Settings.Texture != null)
			{
				Rect imageRect = GetRect(pOffset, calculatedHeight);
				var imageSize = imageRect.height * 0.75f;
				// Puts the icon's right edge 200 unscaled pixels in from the row's right edge,
				// leaving room for the arrow; e.g. a 150 row gives a side of 112.5 and x = x +
				// width − 312.5.
				imageRect.x += imageRect.width - (imageSize + 200);
				// Centres the icon vertically in the row's leftover height.
				imageRect.y += (imageRect.height - imageSize) * 0.5f;
				imageRect.width = imageRect.height = imageSize;
				GUI.DrawTexture(imageRect, Settings.Texture);
			}
			
			GUI.Label(GetRect(pOffset, calculatedHeight), ">", _arrowStyle.GetStyle(pScale));
			
			return calculatedHeight;
		}
	}
}
