/*
 * Tiles a vertical strip of repeating sprites that trails the camera at a reduced rate. Setup must
 * run before Restart, and FixedUpdate does nothing until it has; Setup takes the segment height
 * from the first sprite definition, finds the camera controller and creates the pool. Each fixed
 * step places the layer, spawns segments upward past the view's top and recycles those wholly
 * below its bottom.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParallaxLayer : MonoBehaviour
{
	private tk2dSpriteCollectionData _spriteCollectionData;
	
	private float _segmentHeight;
	private GameCameraController _gameCamera;
	private float _lastSpawnHeight;
	private EVDAFEN.Pool<tk2dSprite> _pool;
	
	public float ParallaxFactor = 1.0f;
	
	private List<tk2dSprite> _segments = new List<tk2dSprite>();
	public int RandomFrameMin;
	public int RandomFrameMax;
	private int _lastFrame = 0;
	
	public Vector3 PixelPosition;
	
	public void Setup(tk2dSpriteCollectionData spriteCollectionData)
	{
		_spriteCollectionData = spriteCollectionData;
		_segmentHeight = _spriteCollectionData.spriteDefinitions[0].regionH;
		_gameCamera = ((GameCameraController)Camera.main.GetComponent<GameCameraController>());
		_pool = new EVDAFEN.Pool<tk2dSprite>(CreateSprite, 8, true);
	}

	public void Restart()
	{
		_lastSpawnHeight = Converter.WorldToPixel(transform.InverseTransformPoint(_gameCamera.WorldBottomRight).y);
		foreach(tk2dSprite segment in _segments){
			_pool.Recycle(segment);
		}
		_segments.Clear();
	}

	private tk2dSprite CreateSprite(){
        GameObject segmentObj = new GameObject("Segment");
        segmentObj.transform.parent = transform;
        segmentObj.transform.localPosition = Vector3.right * 1000;
        tk2dSprite segment = segmentObj.AddComponent<tk2dSprite>();
        segment.SetSprite(_spriteCollectionData, 0);
        return segment;
	}

	private void FixedUpdate()
	{
		if(_gameCamera == null)
		{
			return;
		}
		
		// Height is the camera's height divided by ParallaxFactor, so a factor of 2 puts the layer
		// at 500 when the camera is at 1000.
		PixelPosition.y = _gameCamera.PixelPosition.y / ParallaxFactor;
		transform.position = Converter.PixelToWorld(PixelPosition);
		
		float topY = Converter.WorldToPixel(transform.InverseTransformPoint(_gameCamera.WorldTopLeft).y);
		
		// Spawning continues until the next spawn point lies at least one segment height above the
		// view's top in layer coordinates.
		while(topY + _segmentHeight > _lastSpawnHeight)
		{
			tk2dSprite segment = _pool.Take();
			// Random.Range excludes RandomFrameMax; a repeat of the previous nonzero frame becomes
			// frame 0, and equal bounds always give RandomFrameMin.
			int frame = Random.Range(RandomFrameMin, RandomFrameMax);
			if (_lastFrame != 0 && frame == _lastFrame) {
				frame = 0;
			}
			if (RandomFrameMin == RandomFrameMax) {
				frame = RandomFrameMin;	
			}
			
			_lastFrame = frame;

			segment.spriteId = frame;
			segment.transform.localPosition = new Vector3( 0, Converter.PixelToWorld( _lastSpawnHeight ), 0 );
			
			_segments.Add( segment );
			
			_lastSpawnHeight += _segmentHeight;
		}
		
		for ( int i = 0; i < _segments.Count; )
		{
			// The index advances only when nothing is removed, so no entry is skipped.
			if( _segments[i].transform.position.y + Converter.PixelToWorld( _segmentHeight ) < _gameCamera.WorldBottomRight.y )
			{
				_pool.Recycle(_segments[i]);
				_segments.RemoveAt(i);
			}
			else
				i++;
		}
	}
}
