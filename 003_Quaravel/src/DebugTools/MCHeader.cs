/*
 * Top bar of a menu: a full-width title with a left "< Back" and a right "Close" button, each a
 * third of the screen wide, drawn over the title in one pass. Both callbacks come from Menu, and a
 * click runs one only when CanInteract is true. Destroy drops both callbacks before the base
 * cleanup.
 */
using UnityEngine;
using System;

namespace Quaravel.DebugTools
{
	class MCHeader : MenuComponent
	{
		internal static int DefaultHeight = 120;
		internal override MenuComponentType Type { get { return MenuComponentType.Header; } }

		private Action _onBackCallback;
		private Action _onCloseCallback;
		/// <summary>
		/// Menu passes true only for submenus, that is, when the menu has a parent.
		/// </summary>
		private bool _showBackButton;
		
		private StylePair _backStyle;
		private StylePair _closeStyle;
		
		public MCHeader(string pText, Action pOnBackCallback, Action pOnCloseCallback, bool pShowBackButton)
		{
			Settings.Text = pText;
			_onBackCallback = pOnBackCallback;
			_onCloseCallback = pOnCloseCallback;
			_showBackButton = pShowBackButton;
			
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
				alignment = TextAnchor.MiddleCenter,
			};
			
			_baseStyle = new StylePair(buttonStyle);

			var backButtonStyle = new GUIStyle()
			{
				normal = {
					textColor = GetColor(255), 
				},
				hover = { 
					textColor = GetColor(255) 
				},
				fontSize = 38,
				padding = new RectOffset(24, 24, 24, 24),
				alignment = TextAnchor.MiddleLeft,
			};
			_backStyle = new StylePair(backButtonStyle);

			var closeButtonStyle = new GUIStyle()
			{
				normal = {
					textColor = GetColor(255), 
				},
				hover = { 
					textColor = GetColor(255) 
				},
				fontSize = 38,
				padding = new RectOffset(24, 24, 24, 24),
				alignment = TextAnchor.MiddleRight,
			};
			_closeStyle = new StylePair(closeButtonStyle);
		}

		internal override void Destroy ()
		{
			_onBackCallback = null;
			_onCloseCallback = null;

			base.Destroy ();
		}

		public override int Draw(float pScale, Vector2 pOffset)
		{
			int calculatedHeight = base.Draw(pScale, pOffset);
			
			GUI.color = Color.white;

			var currentStyle = _baseStyle.GetStyle(pScale);
			currentStyle.normal.background.SetPixel(0, 0, GetColor(64, 166, 155));
			currentStyle.normal.background.Apply();

			GUI.Label(GetRect(pOffset, calculatedHeight), Settings.Text, currentStyle);

			// The back button exists only when a callback is set and the flag is on, so the root
			// header has none.
			if(_onBackCallback != null && _showBackButton)
			{
				Rect backRect = GetRect(pOffset, calculatedHeight);
				backRect.width = Mathf.RoundToInt(Screen.width * 0.33f);
				// GUI.Button is evaluated first, so the click is taken even when CanInteract is
				// false; only the callback is skipped.
				if (GUI.Button(backRect, "< Back", _backStyle.GetStyle(pScale)) && CanInteract)
				{
					_onBackCallback();
				}
			}
			
			Rect closeRect = GetRect(pOffset, calculatedHeight);
			closeRect.width = Mathf.RoundToInt(Screen.width * 0.33f);
			// Moves the button into the right third and keeps any horizontal offset; e.g. screen
			// width 1080 gives width round(356.4) = 356 and x = 724 plus the offset.
			closeRect.x = Screen.width - closeRect.width + closeRect.x;
			if (GUI.Button(closeRect, "Close", _closeStyle.GetStyle(pScale)) && CanInteract && _onCloseCallback != null)
			{
				_onCloseCallback();
			}
			
			return calculatedHeight;
		}
	}
}
