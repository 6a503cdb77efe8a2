/*
 * Builds the scenery as parallax layers under one container: a background plus five wall segments
 * per side, then restarts them all. UpdateToHeight raises the background's highest allowed frame
 * as the player climbs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneryGenerator
{
	/// <summary>
	/// Inner walls sit 372 pixels from centre, and each further segment is 127 farther out: right
	/// walls at 372, 499, 626, 753, 880.
	/// </summary>
	private static int SideWallPosition = 372;
	
	private ParallaxLayer _background;
	private GameObject _container;
	private List<ParallaxLayer> _layers = new List<ParallaxLayer>();

	public SceneryGenerator(tk2dSpriteCollectionData backgroundGfx, tk2dSpriteCollectionData foregroundGfx )
	{
		_container = new GameObject("Scenery");
		
		//magic numbers! >_<
		_background = AddLayer("Background", new Vector3(0,0,150), backgroundGfx, 0, 2);

		// Inner segments use frames 2 (right) and 1 (left), outer ones 3 and 0; walls move by
		// factor -0.66 at z -100, in front of the background at z 150.
		AddLayer("Right Wall 1", new Vector3(SideWallPosition, 0, -100), foregroundGfx, 2, -0.66f);
		
		for (int i= 2; i <=5; i++)
		{ 
			AddLayer("Right Wall "+i, new Vector3(SideWallPosition+127*(i-1), 0, -100), foregroundGfx, 3, -0.66f);
		}

		AddLayer("Left Wall 1", new Vector3(-SideWallPosition, 0, -100), foregroundGfx, 1, -0.66f);
		for (int i= 2; i <=5; i++)
		{ 
			AddLayer("Left Wall "+i, new Vector3(-SideWallPosition-127*(i-1), 0, -100), foregroundGfx, 0, -0.66f);
		}
		
		Restart();
	}

	private ParallaxLayer AddLayer(string name, Vector3 offset, tk2dSpriteCollectionData cData, int frame, float factor)
	{
		ParallaxLayer layer = new GameObject(name).AddComponent<ParallaxLayer>();
		layer.transform.parent = _container.transform;
		layer.PixelPosition = offset;
		// Equal min and max fix the layer to this frame until the range changes.
		layer.RandomFrameMin = layer.RandomFrameMax = frame;
		layer.ParallaxFactor = factor;
		layer.Setup(cData);
		_layers.Add(layer);
		return layer;
	}

	public void Restart()
	{
		foreach (ParallaxLayer layer in _layers)
		{
			layer.Restart();
		}
	}

	public void UpdateToHeight(int height)
	{
		_background.RandomFrameMax = 0;
		// Height is doubled before the thresholds: 9000 becomes 18000, passing 800 and 16000, so
		// RandomFrameMax ends at 2.
		height *= 2;
		if (height>800) {
			_background.RandomFrameMax += 1;
		}
		if (height>16000) {
			_background.RandomFrameMax += 1;
		}
		if (height>28000) {
			_background.RandomFrameMax += 1;
		}
		if (height>48000) {
			_background.RandomFrameMax += 1;
		}
	}
}
