/*
 * Converts between pixel and world units at 240 pixels per world unit; going to world, pixels are
 * floored and shifted down half a pixel, and z is divided by 100.
 */
using UnityEngine;

public static class Converter
{
    public static Vector3 PixelToWorld(Vector3 pPixelPosition)
	{
		Vector3 pos = pPixelPosition;
		pos.x = PixelToWorld(pos.x);
		pos.y = PixelToWorld(pos.y);
		pos.z = pos.z / 100;
		return pos;
	}
	
	public static float PixelToWorld(float pixel)
	{
		return (Mathf.FloorToInt(pixel) - 0.5f) / 240f;
	}
	
	public static Vector3 WorldToPixel(Vector3 world)
	{
		return new Vector3(WorldToPixel(world.x), WorldToPixel(world.y), world.z * 100);
	}
	
	public static int WorldToPixel(float pWorldValue)
	{
		return (int)(pWorldValue * 240);
	}
}
