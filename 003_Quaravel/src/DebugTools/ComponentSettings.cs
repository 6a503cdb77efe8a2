/*
 * Holds the text, description and texture for a debug menu component as plain get/set properties
 * with no checks; all three start as null.
 */
using UnityEngine;

namespace Quaravel.DebugTools
{	
public sealed class ComponentSettings
{
	public ComponentSettings ()
	{
	}

	private string _text;

	private string _description;

	private Texture2D _texture;

	public Texture2D Texture
	{
		get {
			return _texture;
		}
		set {
			_texture = value;
		}
	}

	public string Text
	{
		get {
			return _text;
		}
		set {
			_text = value;
		}
	}

	public string Description
	{
		get {
			return _description;
		}
		set {
			_description = value;
		}
	}
}
}
