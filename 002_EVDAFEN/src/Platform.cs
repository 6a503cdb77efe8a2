/*
 * Builds one floor from pooled 16-pixel sprite tiles and returns them to the pool on Recycle.
 * generate expects PixelPosition to be set first, because it records the start and end points from
 * it, and every fixed step copies PixelPosition into the transform. Every tenth floor after 0 also
 * gets a sign tile showing its number.
 */
using UnityEngine;
using System.Collections.Generic;

public class Platform : MonoBehaviour
{
	public Vector3 PixelPosition;
	private Vector3 _startPosition;
	private Vector3 _endPosition;
	private int _width;
	
	private List<tk2dSprite> _segments = new List<tk2dSprite>();

	private int _floorNumber;
	private tk2dTextMesh _text;

	void Start(){}
	
	private void FixedUpdate()
	{
		transform.position = Converter.PixelToWorld(PixelPosition);
	}
	
	public void generate(int pTileWidth, int pFloorNumber, tk2dSpriteCollectionData pCollectionData, tk2dFontData pSignFont, EVDAFEN.Pool<tk2dSprite> pool)
	{
		_width = pTileWidth * 16;
		// One skin per 100 floors, capped at 10. Each skin owns four ids (left end, middle, right
		// end and sign), so skin 2 uses 8 to 11.
		int skin = Mathf.Min(pFloorNumber/100, 10);
		
		// create text
		if( _text == null )
		{
			_text = new GameObject("Text").AddComponent<tk2dTextMesh>();
			_text.transform.parent = transform;
			_text.anchor = TextAnchor.MiddleCenter;
			_text.font = pSignFont;
			_text.MakePixelPerfect();
			_text.GetComponent<Renderer>().enabled = false;
		}
		
		_startPosition = PixelPosition;
		// For example, 6 tiles end 96 pixels right of the start.
		_endPosition = PixelPosition + Vector3.right * _width;
		_floorNumber = pFloorNumber;
		
		// create platform
		for (int i = 0; i < pTileWidth; ++i) {
			
			int spriteID = 4 * skin;
			
			if(i == 0)
			{
				spriteID += 0;
			}
			else if(i == pTileWidth-1)
			{
				spriteID += 2;
			}
			else
			{
				spriteID += 1;
			}
			
			tk2dSprite sprite = pool.Take();
			sprite.SetSprite(pCollectionData, spriteID);
			
			float offsetY = 16 * i;
			
			if(spriteID % 4 == 0)
			{
				offsetY += 16;
			}
			
			sprite.transform.parent = transform;
			sprite.transform.localPosition = Converter.PixelToWorld( Vector3.right * offsetY );
			
			_segments.Add(sprite);
		}
		
		if(_floorNumber % 10 == 0 && _floorNumber != 0)
		{
			tk2dSprite sprite = pool.Take();
			sprite.SetSprite(pCollectionData, 4 * skin + 3);
			sprite.transform.parent = transform;
			// The sign sits at half the platform width, tiles * 8 pixels, and at z -25 pixels,
			// which Converter turns into -0.25 in world units.
			sprite.transform.localPosition = Converter.PixelToWorld( Vector3.right * pTileWidth * 8 + Vector3.back * 25);
			_segments.Add(sprite);
			
			// update text
			_text.text = _floorNumber.ToString();
			_text.Commit();
			_text.transform.localPosition = sprite.transform.localPosition + new Vector3(0,-0.11f,-0.1f);
			_text.GetComponent<Renderer>().enabled = true;
		}
		else if( _text != null )
		{
			// A reused platform may still show an earlier sign's number, so the text is hidden
			// here.
			_text.GetComponent<Renderer>().enabled = false;
		}
	}
	
	public void Recycle(EVDAFEN.Pool<tk2dSprite> pool, GameObject platformContainer, GameObject segmentContainer)
	{
		foreach( tk2dSprite segment in _segments)
		{
			segment.transform.parent = segmentContainer.transform;
			segment.transform.position = Vector3.right * 1000;
			pool.Recycle(segment);
		}
		// Cleared so the next generate starts with no tiles; the text object stays attached.
		_segments.Clear();
		
		transform.parent = platformContainer.transform;
		transform.position = Vector3.right * 1000;
	}
	
	public int FloorNumber
	{
		get
		{
			return _floorNumber;
		}
	}
	
	public Vector3 GetStartPosition()
	{
		return _startPosition;
	}
	
	public Vector3 GetEndPosition()
	{
		return _endPosition;
	}
}
