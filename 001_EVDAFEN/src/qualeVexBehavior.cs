/*
 * MonoBehaviour that forwards Unity's pause and quit callbacks to qualeVex and keeps standalone
 * windowed builds between 4:3 and 16:9. It also offers coroutine helpers for delayed calls and
 * HTTP requests.
 */
using UnityEngine;
using System;
using System.Collections;
using EVDAFEN;
using System.Diagnostics;

public class qualeVexBehavior : MonoBehaviour
{
	private bool _wasFullscreen;
	private Vector2 _savedWindowedSize;

	// Use this for initialization
	void Awake()
	{
		// Check if we are full screen or not
		_wasFullscreen = Screen.fullScreen;
		if (Screen.fullScreen)
		{
		    // Windowed mode default resolution is just 4:3 640x480
		    _savedWindowedSize = new Vector2( 640, 480 );
		}
		else
		{
		    // Use the current resolution as default in windowed mode
		    _savedWindowedSize = new Vector2( Screen.width, Screen.height );
		}
	}

	void Start()
	{
	}

	// Pausing and Resuming
	void OnApplicationPause( bool pOnPause )
	{
		// Forwards Unity's pause flag, which is true when pausing and false when resuming.
		qualeVex.SignalApplicationPause( pOnPause );
	}
	
	void OnApplicationQuit()
	{
		qualeVex.SignalApplicationQuit();
	}
	
	void Update()
	{
		RestrictAspectRatio();
	}

	/// <summary>
	/// Calls to this are compiled out unless UNITY_STANDALONE is defined, which leaves Update empty
	/// on other platforms.
	/// </summary>
	[Conditional( "UNITY_STANDALONE" )]
	private void RestrictAspectRatio()
	{
	    if( !Screen.fullScreen )
	    {
	        //clamp to a 4:3-16:9 aspect ratio
			Vector2 size = new Vector2( Screen.width, Screen.height );

	        float _4by3 = 1.3333334f;
	        float _16by9 = 1.7777778f;
	        float currentAspect = (float)Screen.width / (float) Screen.height;

	        // Only the width is adjusted, from the current height: a 1000x1000 window has aspect
	        // 1.0, which is below 4:3, so the width becomes 1333.33 and SetResolution gets
	        // 1333x1000.
	        if ( currentAspect < _4by3 )
			{
	            size.x = Screen.height * _4by3;
			}
	        else if ( currentAspect > _16by9 )
			{
	            size.x = Screen.height * _16by9;
			}

	        // Enforces a minimum window size of 400x300.
	        size.x = Mathf.Max( size.x, 400 );
	        size.y = Mathf.Max( size.y, 300 );

	        //change resolution
	        if ( Screen.width != size.x || Screen.height != size.y )
	        {
				UnityEngine.Debug.Log( "Trying to change to " + size );
	            Screen.SetResolution((int)size.x, (int)size.y, false);
	        }

	        //remember last resolution when changing to fullscreen
	        _savedWindowedSize = new Vector2( Screen.width, Screen.height );
	    }
	}	
	
	public void Delay( float pDelay, System.Action pFunction )
	{
		Delay( pDelay, this, pFunction );	
	}
	
	public void Delay( float pDelay, MonoBehaviour pSurrogateObject, System.Action pFunction )
	{
		// The coroutine runs on the surrogate, so disabling or destroying that object stops the
		// pending call.
		pSurrogateObject.StartCoroutine( DelayCoroutine( pDelay, pFunction ));
	}
	
	private IEnumerator DelayCoroutine( float pDelay, System.Action pFunction )
	{
		// Real time is used so the delay ignores Time.timeScale; a delay of 0 or less calls the
		// function straight away inside StartCoroutine.
		float timeToCall = Time.realtimeSinceStartup + pDelay;

		while( timeToCall > Time.realtimeSinceStartup )
		{
			// Wait for next frame
			yield return 0;
		}
		
		// Call the function
		pFunction();
	}
	
	public void DelayToNextFrame( System.Action pFunction )
	{
		StartCoroutine( DelayToNextFrameCoroutine( pFunction ));
	}

	private IEnumerator DelayToNextFrameCoroutine( System.Action pFunction )
	{
		// Resumes at the end of the current frame, after rendering.
		yield return new WaitForEndOfFrame();
	
		// Call the function
		pFunction();
	}
	
	public void HTTPRequest( string pURL, Action<WWW> pOnComplete = null )
	{
		StartCoroutine( HTTPRequestCoroutine( new WWW( pURL ), pOnComplete ));
	}

	public void HTTPRequest( string pURL, WWWForm pFormData, Action<WWW> pOnComplete = null )
	{
		StartCoroutine( HTTPRequestCoroutine( new WWW( pURL, pFormData ), pOnComplete ));
	}
	
	/// <summary>
	/// The callback gets the WWW whether or not the request failed, so callers must check its error
	/// themselves.
	/// </summary>
	private IEnumerator HTTPRequestCoroutine( WWW pWWW, Action<WWW> pOnComplete )
	{
		yield return pWWW;

		if( pOnComplete != null )
		{
			pOnComplete( pWWW );
		}
	}
}
