/*
 * Moves the camera upward in pixel space each fixed step and applies the result through Converter.
 * Height grows by a timed scroll, started by StartScrolling and sped up by IncreaseSpeed, plus a
 * catch-up push that rises as the player nears the top of the view. UpdatePosition adds a zoom
 * offset and a fading random shake before writing the transform, and LateUpdate refits the
 * orthographic size to the screen. Game must be assigned before the first FixedUpdate, which reads
 * the player through it.
 */
using UnityEngine;

public class GameCameraController : MonoBehaviour
{
	public Vector3 PixelPosition;
	public GameController Game;
	
	private Vector3 _verticalOffset = Vector3.zero;
	private int _tick;
	
	private bool _isScrolling;

	/// <summary>
	/// Scrolling adds _scrollStep pixels every _scrollDelay ticks; after Restart that is 1 pixel
	/// every 2 ticks.
	/// </summary>
	private int _scrollDelay;
	private int _scrollStep;
	
	private float _shakeTimer;
	private float _shakeMaxTime = 1.0f;
	private Vector2 _shakeMagnitude;
	
	private Vector2 _screenScale = Vector2.one;
	
	private int _speedupIndex;
	
	public Vector2 ScreenScale
	{
		get
		{
			return _screenScale;
		}
	}
	
	private void Awake()
	{
		UpdateCamera();
	}
	
	private void Start()
	{
		Restart();
	}

	public void Restart()
	{
		_tick = 0;
		_speedupIndex = 0;
		_scrollDelay = 2;
		_scrollStep = 1;
		_isScrolling = false;
		PixelPosition.y = 200;
		UpdatePosition();
	}
	
	public void Shake(float pTime, Vector2 pMagnitude)
	{
		if (pTime > 0.0f)
		{
			_shakeTimer = _shakeMaxTime = pTime;
			_shakeMagnitude = pMagnitude;
		}
		else
		{
			StopShaking();
		}
	}
	
	public void StopShaking()
	{
		_shakeTimer = 0.0f;
		_shakeMagnitude = Vector2.zero;
	}
	
	private void FixedUpdate()
	{
		// Add valocity to the camera so the player will be at the top of the screen
		int topPixel = Converter.WorldToPixel(GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, Screen.height, transform.position.z)).y);
		// The -240 and +240 cancel, leaving the gap between the view's top pixel row and the
		// player's y.
		float playerDistance = topPixel - 240 - Game.Player.Position.y + 240;
		int force = 0;
		
		_tick++;
		if (_isScrolling && _tick % _scrollDelay == 0)
		{
			force += _scrollStep;
		}
		
		// The bands add up: a gap of 150 gives 1 pixel, 50 gives 6, and a player above the top
		// edge gives 13 per tick, on top of any scroll.
		if (playerDistance < 160)
		{
			force += 1;
			if (playerDistance < 140)
			{
				force += 1;
			}
			if (playerDistance < 120)
			{
				force += 1;
			}
			if (playerDistance < 100)
			{
				force += 1;
			}
			if (playerDistance < 80)
			{
				force += 1;
			}
			if (playerDistance < 60)
			{
				force += 1;
			}
			if (playerDistance < 40)
			{
				force += 2;
			}
			if (playerDistance < 20)
			{
				force += 2;
			}
			if (playerDistance < 0)
			{
				force += 3;
			}
		}
		
		PixelPosition.y += force;

		if (_shakeTimer > 0.0f)
		{
			_shakeTimer -= Time.fixedDeltaTime;
		}
		else
		{
			StopShaking();
		}

		UpdatePosition();
	}
	
	private void UpdatePosition()
	{
		// The multiplier falls from 2 to 0 as the timer drains, so with Random.value - 0.5 in
		// [-0.5, 0.5] the offset starts within ±magnitude and fades linearly.
		float magnitudeMultiplier = (_shakeTimer / _shakeMaxTime) * 2;
		Vector3 shakeMagnitude = new Vector3( (magnitudeMultiplier * (Random.value - 0.5f)) * _shakeMagnitude.x, (magnitudeMultiplier * (Random.value - 0.5f)) * _shakeMagnitude.y, 0 );
		transform.position = Converter.PixelToWorld(PixelPosition + _verticalOffset + shakeMagnitude );
	}
	
	private void LateUpdate()
	{
		UpdateCamera();
	}
	
	private void UpdateCamera()
	{
		// This reduces to 4/3 * height / width. 16:9 gives 0.75 and 4:3 gives 1, and both become
		// 1; 21:9 gives about 0.571, raised by 0.25; portrait 9:16 gives about 2.37 and is kept.
		float multi = (640.0f / Screen.width) * (Screen.height / 2f) / 240.0f;
		
		float minMulti = 0.75f;
		float maxMulti = 1.0f;
		
		// try to reduce black lines
		if (multi < minMulti)
		{
			multi += (1.0f - minMulti);
		}
		else if (multi > maxMulti)
		{
			multi += (1.0f - maxMulti);
		}
		else
		{
			multi = 1;
		}
		
		if (GetComponent<Camera>().orthographicSize != multi)
		{
			GetComponent<Camera>().orthographicSize = multi;
			// The offset equals the extra half-height beyond 240 pixels, so the view's bottom edge
			// stays at PixelPosition.y - 240 at any zoom; a size of 1.2 shifts the view up 48
			// pixels.
			_verticalOffset.Set(0, multi * 240 - 240, 0);
			
			const float PREFERRED_ASPECT = 1.3333334f;
			// 4:3 divided by the camera aspect; a 16:9 view gives 0.75, stored as ScreenScale (1,
			// 0.75).
			float aspectDiff = PREFERRED_ASPECT / GetComponent<Camera>().aspect;
			float rubberX = 1;
			float rubberY = 1;
			
			if (aspectDiff < 0)
			{
				rubberX = aspectDiff;
			}
			else
			{
				rubberY = aspectDiff;
			}
			
			_screenScale = new Vector2(rubberX, rubberY);
		}
	}
	
	public void StartScrolling()
	{
		if (!_isScrolling)
		{
			_isScrolling = true;
		}
	}

	public void IncreaseSpeed()
	{
		_speedupIndex ++;
		EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.Stats.RegisterSpeedupRecord(_speedupIndex, Game.Player.LastFloor.Value);
		
		// The first speedup cuts the delay from 2 ticks to 1, and each later one raises the step
		// by 1; once the step is 6, a further call rings and explodes the clock.
		if (_scrollStep < 6)
		{
			if (_scrollDelay > 1)
			{
				_scrollDelay = 1;
			}
			else
			{
				_scrollStep ++;
			}
			
			Game.Clock.Ring();
		}
		else
		{
			Game.Clock.Ring();
			Game.Clock.Explode();
		}
	}
	
	public void StopScrolling()
	{
		_isScrolling = false;
	}
	
	public Vector3 WorldTopLeft
	{
		get { return GetComponent<Camera>().ScreenToWorldPoint(new Vector3(0, Screen.height, transform.position.z)); }
	}
	
	public Vector3 WorldBottomRight
	{
		get { return GetComponent<Camera>().ScreenToWorldPoint(new Vector3(Screen.width, 0, transform.position.z)); }
	}
	
	public Vector3 WorldSize
	{
		get { return WorldBottomRight - WorldTopLeft; }
	}
	
	public Vector3 PixelSize
	{
		get { return Converter.WorldToPixel(WorldSize); }
	}
}
