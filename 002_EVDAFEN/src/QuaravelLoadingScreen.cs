/*
 * While Loading is true, draws a translucent black overlay with a spinning centered image and
 * keeps menu buttons inactive. Only one instance survives, and it persists across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuaravelLoadingScreen : MonoBehaviour
{
	public Texture LoadingTexture;
	Texture2D _fillTexture;
	
	protected float angle;
	
	/// <summary>
	/// Alpha is out of 255, so the overlay is about 63% opaque.
	/// </summary>
	private const int ALPHA = 160;
	
	/// <summary>
	/// This list is filled only when loading turns on, and it holds just the buttons this component
	/// switched off. Buttons that were already inactive therefore stay inactive afterwards.
	/// </summary>
	protected List<MenuButton> deactivatedButtons;
	public bool Loading
	{
		get{ return _loading; }
		set
		{
			// Turning loading on disables every active button and remembers them; turning it off
			// re-enables only those buttons. Setting the same value again does nothing.
			if (value == _loading)
				return;
			if (!_loading)
			{
				deactivatedButtons = new List<MenuButton> ();
				foreach (var button in FindObjectsOfType <MenuButton>())
				{
					if (button.IsActive)
					{
						button.IsActive = false;
						deactivatedButtons.Add (button);
					}
				}
			}
			else if (deactivatedButtons != null)
			{
				foreach (var button in deactivatedButtons)
				{
					button.IsActive = true;
				}
			}
			
			_loading = value;
		}
	}
	protected bool _loading = false;
	
	private void Awake()
	{
		// A second copy destroys itself at once, leaving the existing instance as the only
		// overlay.
		if(FindObjectsOfType(typeof(QuaravelLoadingScreen)).Length>1)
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
	
	void OnGUI()
	{
		if(!Loading)
			return;
		
		// The angle grows by 200 times the frame time. It is kept while the overlay is hidden, so
		// the spin resumes where it stopped.
		angle += 200 * Time.deltaTime;
		
		GUI.color = new Color32(255,255,255,(byte)ALPHA);
		GUI.DrawTexture(new Rect(-10,-10,Screen.width+20,Screen.height+20), _fillTexture);
		// Resetting the tint to opaque keeps the image and any later GUI drawing from being faded.
		GUI.color = new Color32(255,255,255,(byte)255);
		
		if(LoadingTexture!=null)
		{
			float ratio = Screen.height / 480f;
			float width = LoadingTexture.width * ratio;
			float height = LoadingTexture.height * ratio;
			
			//Rotate it about the center
			Matrix4x4 saved = GUI.matrix;
			GUIUtility.RotateAroundPivot(angle, new Vector2(Screen.width/2,Screen.height/2));
			
			GUI.DrawTexture(new Rect(Screen.width/2-width/2,Screen.height/2-height/2,width,height), LoadingTexture);
			
			// Restoring the matrix stops the rotation from applying to GUI drawn after this.
			GUI.matrix = saved;
		}
	}
}
