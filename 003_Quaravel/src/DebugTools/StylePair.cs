/*
 * Keeps a private copy of a GUIStyle plus a second working copy whose font size, padding and
 * margin are rescaled from the unscaled copy each time GetStyle is called.
 */
using UnityEngine;

namespace Quaravel.DebugTools
{
	internal class StylePair
	{
		private GUIStyle _original;
		private GUIStyle _scaled;
		
		public StylePair( GUIStyle pStyle )
		{
			Original = pStyle;
		}
		
		public GUIStyle Original
		{
			get
			{
				return this._original;
			}
			set
			{
				// Setting Original copies the given style and rebuilds the scaled copy, so later
				// edits to the caller's style reach neither copy.
				this._original = new GUIStyle(value); 
            	_scaled = new GUIStyle(_original);
			}
		}
		
		public GUIStyle GetStyle( float pScale )
		{
			 // Scaling always starts from the original values, so repeated calls don't compound:
			 // fontSize 14 at scale 1.5 gives 21. The same instance is returned every call.
			 _scaled.fontSize = Mathf.RoundToInt( _original.fontSize * pScale );
            _scaled.padding = CopyRectOffsetScaled( _original.padding, pScale );
            _scaled.margin = CopyRectOffsetScaled( _original.margin, pScale );
			
            return _scaled;
		}
		
		private RectOffset CopyRectOffsetScaled( RectOffset pRectOffset, float pScale )
		{
		    return new RectOffset(
		        Mathf.RoundToInt( pRectOffset.left * pScale ),
		        Mathf.RoundToInt( pRectOffset.right * pScale ),
		        Mathf.RoundToInt( pRectOffset.top * pScale ),
		        Mathf.RoundToInt( pRectOffset.bottom * pScale )
		    );
		}
	}
}
