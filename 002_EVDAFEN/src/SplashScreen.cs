/*
 * Shows a fill color with a centered image for two seconds on desktop and web builds, then
 * destroys itself.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour {
	
	public Texture LoadingTexture;
	public Color FillColor;
	Texture2D _fillTexture;
	
	private static bool splash = false;
	void Awake()
	{
		//skip if not on pc
		if(Application.platform==RuntimePlatform.IPhonePlayer || Application.platform==RuntimePlatform.Android || Application.isEditor || splash)
		{
			DestroyImmediate(gameObject);
			return;
		}
		
		// The flag is set before the first splash is drawn, so a copy loaded with a later or
		// reloaded scene destroys itself in Awake. The splash therefore shows once per run.
		splash = true;
		Invoke("Remove",2f);
		
		_fillTexture = new Texture2D(1,1, TextureFormat.ARGB32, false);
		_fillTexture.SetPixel(0,0,FillColor);
		_fillTexture.filterMode = FilterMode.Point;
		_fillTexture.Apply();
	}
	
	void Remove()
	{
		DestroyImmediate(gameObject);
	}
	
	void OnGUI()
	{	
		GUI.DrawTexture(new Rect(-10,-10,Screen.width+20,Screen.height+20), _fillTexture);
		
		if(LoadingTexture!=null)
		{
			// The image scales with screen height against a 768-pixel base.
			float ratio = Screen.height / 768f;
			float width = LoadingTexture.width * ratio;
			float height = LoadingTexture.height * ratio;
			
			GUI.DrawTexture(new Rect(Screen.width/2-width/2,Screen.height/2-height/2,width,height), LoadingTexture);
		}
	}
}
