/*
 * Read-only text row built on MCButton, with a word-wrapped light-grey title and description. Its
 * Draw replaces the base Draw: it runs the draw callback itself and grows the row to fit the
 * wrapped text.
 */
using UnityEngine;

namespace Quaravel.DebugTools
{
	class MCInformation : MCButton
	{
		private float _originalHeight = 150;

		internal override MenuComponentType Type { get { return MenuComponentType.Information; } }
		
		public MCInformation(string pText, string pDescription) : base(pText)
		{
			Settings.Description = pDescription;

			// Copies the inherited style and changes only wrapping and text colour, so the font
			// and padding stay those of MCButton.
			GUIStyle buttonStyle = new GUIStyle(_baseStyle.Original)
			{
				wordWrap = true,
				normal = {
					textColor = GetColor(200),
				},
				hover = {
					textColor = GetColor(200),
				},
			};
			
			_baseStyle.Original = buttonStyle;

			GUIStyle descriptionStyle = new GUIStyle(_descriptionStyle.Original)
			{
				normal = {
					textColor = GetColor(200),
				},
				hover = {
					textColor = GetColor(200),
				},
			};
			
			_descriptionStyle.Original = descriptionStyle;
		}

		public override int Draw(float pScale, Vector2 pOffset)
		{
			if(OnDrawCallback != null)
			{
				OnDrawCallback(Settings);
			}

			GUIStyle style = _baseStyle.GetStyle(1);
			GUIContent content = new GUIContent(Settings.Text);
			// Measured with the scale-1 style against the full screen width; e.g. text that wraps
			// to 210 units sets Height 210, which at scale 2 draws 420 pixels high.
			float selectedHeight = style.CalcHeight(content, Width);
			// Height fits the text and never drops below 150.
			if(selectedHeight > _originalHeight)
			{
				Height = selectedHeight;
			}
			else
			{
				Height = _originalHeight;
			}

			int calculatedHeight = Mathf.RoundToInt(Height * pScale);

			GUI.Label(GetRect(pOffset, calculatedHeight), content, _baseStyle.GetStyle(pScale));
			GUI.Label(GetRect(pOffset, calculatedHeight), Settings.Description, _descriptionStyle.GetStyle(pScale));
			
			return calculatedHeight;
		}
	}
}
