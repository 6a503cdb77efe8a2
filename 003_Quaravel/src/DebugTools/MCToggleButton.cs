/*
 * Check row built on MCButton that shows "x" at the right while on. A click flips the value,
 * reports it through ValueChangedEvent and then runs the base click handling. Setting ToggleValue
 * from code reports only real changes.
 */
using UnityEngine;
using System;

namespace Quaravel.DebugTools
{
	class MCToggleButton : MCButton
	{
		private StylePair _toggleStyle;

		private bool _toggleValue = false;
		private Action<bool> _valueChangedEvent;
		
		public MCToggleButton(string pText, bool pToggleValue) : base(pText)
		{
			// The initial value is stored directly, so no event fires for it.
			_toggleValue = pToggleValue;

			Settings.Text = pText;
			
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
			
			_toggleStyle = new StylePair(buttonStyle);
		}

		public Action<bool> ValueChangedEvent { get { return _valueChangedEvent; } set { _valueChangedEvent = value; } }
		public bool ToggleValue 
		{
			get { return _toggleValue; } 
			set 
			{ 
				// Setting the same value raises nothing, e.g. true over true; true over false
				// raises the event with true.
				var dispatchEvent = value != _toggleValue;
				_toggleValue = value;
				
				if(dispatchEvent && ValueChangedEvent != null)
				{
					ValueChangedEvent(_toggleValue);
				}
			} 
		}

		internal override void Destroy()
		{
			_valueChangedEvent = null;

			base.Destroy();
		}

		/// <summary>
		/// The flip, the event and the base click callback happen only when CanInteract is true.
		/// </summary>
		protected override void OnClick ()
		{
			if(!CanInteract) { return; }

			_toggleValue = !_toggleValue;

			if(ValueChangedEvent != null)
			{
				ValueChangedEvent(_toggleValue);
			}

			base.OnClick ();
		}
		
		public override int Draw(float pScale, Vector2 pOffset)
		{
			int calculatedHeight = base.Draw (pScale, pOffset);

			GUI.Label(GetRect(pOffset, calculatedHeight), _toggleValue ? "x" : string.Empty, _toggleStyle.GetStyle(pScale));
			
			return calculatedHeight;
		}
	}
}
