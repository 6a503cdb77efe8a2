/*
 * Draws a solid-colour background for the debug menu, with the texture built once in the
 * constructor and reused on every draw.
 */
using System;
using UnityEngine;

namespace Quaravel.DebugTools
{	
	internal class MCBackground : MenuComponent
	{
		public MCBackground ()
		{
			_backgroundTexture = GetPixel(64, 166, 155);
		}

		#region Component
		internal override MenuComponentType Type {
			get {
				return MenuComponentType.Background;
			}
		}

		public override int Draw (float pScale, Vector2 pOffset)
		{
			// Uses only pOffset.x: the rectangle starts at y 0 and is Screen.height tall, and the
			// returned height is 0.
			GUI.DrawTexture (GetRect (new Vector2(pOffset.x,0), Screen.height), _backgroundTexture);
			return 0;
		}
		#endregion

		private Texture2D _backgroundTexture;
	}
}
