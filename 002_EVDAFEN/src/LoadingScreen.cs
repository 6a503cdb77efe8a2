/*
 * Covers the screen with black and a centered image whenever a level is loading, and keeps a
 * single instance alive across scene loads.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
	
	public Texture LoadingTexture;
	Texture2D _fillTexture;
	int _frameCount = 0;
	bool _hide = false;
	bool _visible = false;
	
	void Awake()
	{
		if(FindObjectsOfType(typeof(LoadingScreen)).Length>1)
		{
			DestroyImmediate(gameObject);
			return;
		}
		
		_fillTexture = new Texture2D(1,1, TextureFormat.ARGB32, false);
		_fillTexture.SetPixel(0,0,Color.black);
		_fillTexture.filterMode = FilterMode.Point;
		_fillTexture.Apply();
		
		DontDestroyOnLoad(gameObject);
	}
	
	void LateUpdate()
	{
		//Hide the loading screen a couple frames after the loading has finished
		if(_hide && !Application.isLoadingLevel)
		{
			_frameCount ++;
			// Frames are counted only while no level is loading. If another load starts, counting
			// pauses without resetting.
			if(_frameCount>=6)
			{
				_visible = false;
				_frameCount = 0;
				_hide = false;
			}
		}
	}
	
	void OnGUI()
	{
		if(Application.isLoadingLevel)
		{
			_visible = true;
		}
		if(!_visible)
			return;
		
		// The rectangle overhangs each screen edge by 10 pixels.
		GUI.DrawTexture(new Rect(-10,-10,Screen.width+20,Screen.height+20), _fillTexture);
		
		if(LoadingTexture!=null)
		{
			// The image is scaled to screen height against a 480-pixel base, so on a screen 960
			// pixels high it is drawn at twice its size.
			float ratio = Screen.height / 480f;
			float width = LoadingTexture.width * ratio;
			float height = LoadingTexture.height * ratio;
			
			GUI.DrawTexture(new Rect(Screen.width/2-width/2,Screen.height/2-height/2,width,height), LoadingTexture);
		}
		
		_hide = true;
	}
}
