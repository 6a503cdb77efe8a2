using UnityEngine;

/// <summary>
/// Asset loaded by name from Resources as "MenuSettings"; times are in seconds of real time.
/// </summary>
public class MenuSettings : ScriptableObject {
    	
    /// <summary>
    /// Defaults to the bit mask of the "Menu" layer; the default is set in Reset because layer
    /// lookups are not allowed in field initializers.
    /// </summary>
    public LayerMask MenuLayers;

	void Reset() {
		MenuLayers = LayerMask.GetMask("Menu");
	}

	public float WantedAspectRatio = 16f/9f;

	public int PixelHeight = 480;

	public float TweenInTime = .25f;
	public TweenType InTweenType;
	public GoEaseType InEaseType = GoEaseType.Linear;
	public float StartScale = 1f;

	public float TweenOutTime = .25f;
	public TweenType OutTweenType;
	public GoEaseType OutEaseType = GoEaseType.Linear;
	public float EndScale = 1f;
	
	public Material SpriteMaterial;

	public enum TweenType {
		Default,
		None,
		Left,
		Right,
		Up,
		Down,
		UpLeft,
		UpRight,
		DownLeft,
		DownRight,
		CubicIn,
		CubicOut,
		CircularIn,
		CircularOut,
		Vertical
	}
}
