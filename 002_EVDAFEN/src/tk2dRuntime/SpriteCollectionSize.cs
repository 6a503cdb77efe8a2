/*
 * Holds an orthographic size and a target height for a sprite collection. The constructor is
 * private, so instances come from Explicit with given values or from ForTk2dCamera with 0.5 and
 * 1.0.
 */
using UnityEngine;
using tk2dRuntime;

namespace tk2dRuntime {
	public class SpriteCollectionSize
	{
		public float orthoSize;
		public float targetHeight;
		
		SpriteCollectionSize(float orthoSize, float targetHeight)
		{
			this.orthoSize = orthoSize;
			this.targetHeight = targetHeight;
		}
		
		public static SpriteCollectionSize Explicit(float orthoSize, float targetHeight)
		{
			return new SpriteCollectionSize(orthoSize, targetHeight);
		}
		
		public static SpriteCollectionSize ForTk2dCamera()
		{
			return new SpriteCollectionSize(0.5f, 1.0f);
		}
	}
}
