// Stand-in for 2D Toolkit (tk2d): animation libraries, clips and frames as plain data.
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		LoopSection,
		Once,
		PingPong,
		Single
	}

	public string name;
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
}

public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;

	public void CopyFrom(tk2dSpriteAnimationFrame source)
	{
		spriteCollection = source.spriteCollection;
		spriteId = source.spriteId;
	}
}
