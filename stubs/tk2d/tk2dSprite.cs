// Stand-in for 2D Toolkit (tk2d): plain, draws nothing. Sprites keep their collection and sprite id;
// each sprite object carries a MeshRenderer whose local bounds come from the sprite's size, so
// Renderer.bounds and BoxCollider sizing work.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	// Size of the sprite's region in the atlas, in pixels.
	public int regionW;
	public int regionH;
	// World units per pixel at scale one.
	public Vector2 texelSize = new Vector2(1f / 240f, 1f / 240f);
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				return i;
			}
		}
		Debug.LogError("Unable to find sprite '" + name + "' in collection '" + this.name + "'");
		return 0;
	}
}

public abstract class tk2dBaseSprite : MonoBehaviour
{
	tk2dSpriteCollectionData _collection;
	int _spriteId;
	Vector3 _scale = Vector3.one;
	Color _color = Color.white;

	public tk2dSpriteCollectionData Collection
	{
		get { return _collection; }
		set { _collection = value; Build(); }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set { _spriteId = value; Build(); }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; Build(); }
	}

	public bool FlipX
	{
		get { return _scale.x < 0f; }
		set { scale = new Vector3(value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x), _scale.y, _scale.z); }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (_collection == null || _spriteId < 0 || _spriteId >= _collection.spriteDefinitions.Length)
			{
				return null;
			}
			return _collection.spriteDefinitions[_spriteId];
		}
	}

	public void SetSprite(string spriteName)
	{
		spriteId = GetSpriteIdByName(spriteName);
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		_collection = newCollection;
		spriteId = newSpriteId;
	}

	public int GetSpriteIdByName(string spriteName)
	{
		return _collection != null ? _collection.GetSpriteIdByName(spriteName) : 0;
	}

	// Local bounds of the sprite's mesh.
	public Bounds GetBounds()
	{
		Vector2 size = MeshSize();
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(size.x * _scale.x), Mathf.Abs(size.y * _scale.y), 0f));
	}

	public void Build()
	{
		Renderer renderer = GetComponent<Renderer>();
		if (renderer == null)
		{
			renderer = gameObject.AddComponent<MeshRenderer>();
		}
		renderer.localBounds = GetBounds();
	}

	// Size at scale one, in world units.
	protected virtual Vector2 MeshSize()
	{
		tk2dSpriteDefinition definition = CurrentSprite;
		if (definition == null)
		{
			return Vector2.zero;
		}
		return new Vector2(definition.regionW * definition.texelSize.x, definition.regionH * definition.texelSize.y);
	}

	protected virtual void Awake()
	{
		Build();
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

// A sprite stretched to a size in pixels, keeping its borders.
public class tk2dSlicedSprite : tk2dBaseSprite
{
	Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; Build(); }
	}

	protected override Vector2 MeshSize()
	{
		tk2dSpriteDefinition definition = CurrentSprite;
		Vector2 texel = definition != null ? definition.texelSize : new Vector2(1f / 240f, 1f / 240f);
		return new Vector2(_dimensions.x * texel.x, _dimensions.y * texel.y);
	}
}

// A sprite that shows the frames of a clip of its animation library.
public class tk2dAnimatedSprite : tk2dSprite
{
	public tk2dSpriteAnimation anim;
	public int clipId;

	public void SetFrame(int currFrame)
	{
		if (anim == null || anim.clips == null || clipId < 0 || clipId >= anim.clips.Length)
		{
			return;
		}
		tk2dSpriteAnimationFrame[] frames = anim.clips[clipId].frames;
		if (frames == null || frames.Length == 0)
		{
			return;
		}
		tk2dSpriteAnimationFrame frame = frames[Mathf.Clamp(currFrame, 0, frames.Length - 1)];
		SetSprite(frame.spriteCollection ?? Collection, frame.spriteId);
	}
}
