/*
 * Keeps one platform per floor, 80 pixels apart, in a dictionary keyed by floor number.
 * UpdateToHeight generates floors upward until 256 pixels above the given top row and recycles
 * platforms more than 64 pixels below the bottom row. Platforms and their sprite tiles come from
 * pools and go back to them. Platform width shrinks as the floor number grows, and every 50th
 * floor up to 1000 spans the full row. Restart empties the dictionary so numbering begins again at
 * floor 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelGenerator
{
	private tk2dSpriteCollectionData _floorGraphics;
	private tk2dFontData _signFont;
	
	private int _lastFloorGenerated;
	private Dictionary<int, Platform> _platforms;
	private int _distanceBetweenFloors;
	
	private EVDAFEN.Pool<Platform> _platformPool;
	private EVDAFEN.Pool<tk2dSprite> _segmentPool;
	private GameObject _platformContainer;
	private GameObject _segmentContainer;
	
	public LevelGenerator(tk2dSpriteCollectionData pFloorGfx, tk2dFontData pSignFont)
	{
		_platforms = new Dictionary<int, Platform>();
		_distanceBetweenFloors = 80;
		_floorGraphics = pFloorGfx;
		_signFont = pSignFont;

		_platformContainer = new GameObject("Platforms");
		_segmentContainer = new GameObject("Unused Segments");
		_segmentContainer.transform.parent = _platformContainer.transform;

		_platformPool = new EVDAFEN.Pool<Platform>(CreatePlatform, 16, true);
		_segmentPool = new EVDAFEN.Pool<tk2dSprite>(CreateSegment, 16 * 10 + 16 * 2 + 4, true);	// max size = 10 segments in a platform, max 16 platforms, 2 end walks per platform, 4 sign tiles
		Restart();
	}
	
	public void Restart()
	{
		_lastFloorGenerated = -1;
		
		// remove current platforms
		foreach( KeyValuePair<int, Platform> platform in _platforms)
		{
			platform.Value.Recycle(_segmentPool, _platformContainer, _segmentContainer);
			_platformPool.Recycle(platform.Value);
		}
		
		_platforms.Clear();
	}
	
	private Platform CreatePlatform()
	{
		Platform platform = new GameObject("Platform").AddComponent<Platform>() as Platform;
		platform.transform.parent = _platformContainer.transform;
		platform.transform.position = Vector3.right * 1000;
		return platform;
	}
	
	private tk2dSprite CreateSegment()
	{
		tk2dSprite segment = new GameObject("Platform Segment").AddComponent<tk2dSprite>() as tk2dSprite;
		segment.transform.parent = _segmentContainer.transform;
		segment.transform.position = Vector3.right * 1000;
		return segment;
	}
	
	public void UpdateToHeight(int pTopPixel, int pBottomPixel)
	{
		// generate floor above the screen
		while( PixelHeightToFloorNumber(pTopPixel + 256) > _lastFloorGenerated )
		{
			_lastFloorGenerated ++;
			Platform platform = _platformPool.Take();
			platform.gameObject.name = "Platform_" + _lastFloorGenerated;
			
			// 1 at floor 0, falling linearly to 0 at floor 300 and staying there.
			float difficulty = Mathf.Clamp01((300-_lastFloorGenerated)/300f);
			
			// platform has min 6 tiles
			int maxSize = Mathf.FloorToInt(6*difficulty);
			// Floor 0 gets roughly 12 to 18 tiles, floor 150 gets 9 to 13, and from floor 300 on
			// about 6.
			int tileCountPlatform = Mathf.FloorToInt(Random.value * Mathf.Max(1, (10-maxSize*0.5f)*difficulty) + 6 + maxSize);
			
			// These overrides cascade, so only the highest threshold passed applies.
			if( _lastFloorGenerated > 1000 )
			{
				tileCountPlatform = 5;
			}
			
			if( _lastFloorGenerated > 1500 )
			{
				tileCountPlatform = 4;
			}
			
			if( _lastFloorGenerated > 2000 )
			{
				tileCountPlatform = 3;
			}
			
			if( _lastFloorGenerated > 10000 )
			{
				tileCountPlatform = 2;
			}
			
			// Random.Range(0, 31 - tiles) yields 0 to 30 - tiles, so the platform stays within
			// -240 to 240 pixels: the left end is at least 80 - 320 and the right end at most 16 *
			// 35 - 320.
			int offsetX = 16 * (5 + Random.Range(0, 31-tileCountPlatform));
			
			// Every 50th floor up to 1000, floor 0 included, becomes 40 tiles starting at x =
			// -320, the full 640-pixel row.
			if( _lastFloorGenerated % 50 == 0 && _lastFloorGenerated <= 1000 )
			{
				tileCountPlatform = 40;
				offsetX = 0;
			}
			
			// position platform
			platform.PixelPosition = new Vector3( offsetX - 320 , FloorNumberToPixelHeight(_lastFloorGenerated), 0);
			
			// create platform
			platform.generate( tileCountPlatform, _lastFloorGenerated, _floorGraphics, _signFont, _segmentPool);
			// Floor numbers only rise between restarts, so this Add never sees a duplicate key.
			_platforms.Add(_lastFloorGenerated, platform);
		}
		
		// remove all floors that aren't rendered anymore
		List<int> toRemove = new List<int>();
		foreach( KeyValuePair<int, Platform> platform in _platforms)
		{
			if( platform.Value.PixelPosition.y < pBottomPixel-64 )
			{
				toRemove.Add(platform.Key);
			}
		}
		
		foreach (int i in toRemove) {
			_platforms[i].Recycle(_segmentPool, _platformContainer, _segmentContainer);
			_platformPool.Recycle(_platforms[i]);
			_platforms.Remove(i);
		}
	}
	
	private int PixelHeightToFloorNumber(int pHeight)
	{
		return pHeight / _distanceBetweenFloors;
	}
	
	private int FloorNumberToPixelHeight(int pFloor)
	{
		return pFloor * _distanceBetweenFloors;
	}
	
	public float FloorNumberToWorldHeight(int pFloor)
	{
		return Converter.PixelToWorld(FloorNumberToPixelHeight(pFloor));
	}
	
	public Platform GetPlatformBelowHeight(float pHeight)
	{
		// pixelHeight holds a floor index, so height 170 gives floor 2; null means that floor is
		// not currently held.
		int pixelHeight = PixelHeightToFloorNumber((int)pHeight);
		if( _platforms.ContainsKey( pixelHeight ) )
		{
			return _platforms[pixelHeight];
		}
		else
		{
			return null;
		}
	}
}
