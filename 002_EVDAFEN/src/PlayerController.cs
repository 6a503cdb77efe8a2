/*
 * Drives the player character on a fixed tick. FixedUpdate reads input, integrates velocity in
 * pixel space, resolves landings against the platform below, advances the frame animation and
 * detects a fall below the camera view. Each landing compares the new floor number with the last
 * one to start, extend or end a combo, and combos feed the score, reward frames, player stats and
 * achievements. Start picks the saved theme, and SetTheme builds the emitter and animation table
 * before calling Restart, which needs both.
 */
using Quaravel;
using UnityEngine;
using System.Collections.Generic;
using EVDAFEN;

public class PlayerController : MonoBehaviour
{
	public const string STORE_ID = "Character";

	//methods
	//private methods
	
	private void Start()
	{
		// Every asset under this path must be a CharacterTheme, because the foreach casts each
		// one; if no Id matches the stored ID, the inspector-assigned theme stays.
		Object[] themes = Resources.LoadAll("Profiles/CharacterThemes");
		
		string storedThemeID = PersistentStore.GetInstance(STORE_ID).GetString("SelectedCharacter");
			
		foreach (CharacterTheme theme in themes)
		{
			if (theme.Id == storedThemeID)
			{
				_characterTheme = theme;
				break;
			}
		}
		
		SetTheme();
	}
	
	private void SetTheme()
	{
		_sprite.SetSprite(_characterTheme.ThemeCollectionData, 0);
		_sprite.transform.position = Converter.PixelToWorld(Vector3.up*24);
		
		_particleEmitter = Instantiate(_characterTheme.TrailParticlePrefab) as ParticleSystem;
		_particleEmitter.transform.parent = transform;
		_particleEmitter.transform.localPosition = Vector3.zero;
		
		// Each entry lists 1-based frame numbers, one step per 10 ticks, and repeats hold a frame
		// longer: med-jump shows frame 8 for eight steps.
		_animations = new Dictionary<string, int[]>();
		_animations.Add("idle",new int[] {1,10,1,11});
		_animations.Add("walk",new int[] {2,3,4,5});
		_animations.Add("edge",new int[] {14,15});
		_animations.Add("chock",new int[] {12});
		_animations.Add("low-jump",new int[] {9});
		_animations.Add("med-jump",new int[] {6,6,7,8,8,8,8,8,8,8,8});
		_animations.Add("high-jump",new int[] {13});
		_animations.Add("fall",new int[] {8});

		Restart();
	}
	public void Restart()
	{
		// Resets a run: z of -50 pixels, floor 0, and all combo and statistics counters cleared.
		_velocity = Vector3.zero;
		_inAir = false;
		_position = Vector3.forward*-50;
		_lastFloor = 0;
		PlayAnimation("idle");

		_inCombo = false;
		_numJumpsInCombo = 0;
		_comboScore=0;
		_highestFloor = 0;
		_longestCombo=0;
		_comboCount=0;
		// -1 marks that no highest no-combo floor has been set yet; the first qualifying combo or
		// a fall sets it.
		_highestNoCombo = -1;
		_accumulatedComboLength = 0;
		_jumpCount = 0;
		_lostCombo = 0;
		_comboStartFloor = 0;
		_jumpStreakFloorInterval = 0;
		_jumpStreakJumps = 0;
		_tick = 0;
		_rotation = 0;
		_alive = true;
		
		_particleEmitter.Stop();
		_particleEmitter.Clear();
		
		// The greeting sound plays 0.6 seconds after each restart.
		Invoke("PlayGreeting", 0.6f);
	}
	
	public void ReviveAt(Vector3 pPixelPosition)
	{
		// Revive starts airborne with zero velocity; ForceJump(34) is above 22, so InternalJump
		// picks the high-jump animation and sound.
		_inAir = true;
		_velocity = Vector3.zero;
		_rotation = 0;
		_alive = true;
		
		MoveToPixel(pPixelPosition);
		ForceJump(34);
	}
	
	public void MoveToPixel(Vector3 pPixelPosition)
	{
		// Keeps the current depth, so only x and y come from the caller.
		pPixelPosition.z = _position.z;
		_position = pPixelPosition;
	}
	
	public void MoveToWorld(Vector3 pWorldPosition)
	{
		// World input is flattened to z 0 before conversion, unlike MoveToPixel, which keeps the
		// current z.
		pWorldPosition.z = 0;
		_position = Converter.WorldToPixel(pWorldPosition);
	}

	public void OnPause()
	{
		Audio.Play("CharacterPause" , _characterTheme.Pause);
	}

	private void PlayGreeting()
	{
		Audio.Play("Greeting", _characterTheme.Greeting, transform, false );
	}

	private void FixedUpdate()
	{
		_tick++;
        
		// Input runs before physics so this step's velocity change is applied in the same step.
		DoInput();
		DoPhysics();
		
		//start timer if out of tutorial area
		if (_alive && _lastFloor >=5)
		{
			// Called on every step once the player is alive and has landed on floor 5 or higher.
			Game.Clock.StartClock();		
		}
		
		UpdateAnimation();

		//check for falls
		if (_alive && _position.y < Game.Camera.PixelPosition.y - 480)
		{
			// A fall is more than 480 pixels below the camera; clearing _alive makes this run once
			// per life.
			_alive = false;
			// With no combo so far, the highest no-combo floor is the floor at the fall.
			if (_highestNoCombo < 0)
			{
				_highestNoCombo = _lastFloor.Value;
			}
			// LoseCombo rather than EndCombo, so an unfinished combo is recorded as lost and earns
			// no reward.
			LoseCombo();

			
			Game.OnPlayerFell();
			Invoke("PlayFall", 0.15f);
		}

		// All movement state is in pixels and is converted to the transform only here.
		transform.position = Converter.PixelToWorld(_position);
	}
    private void PlayFall()
    {
		Audio.Play(_characterTheme.Fall.name, _characterTheme.Fall );
    }

	private void UpdateAnimation()
    {
        // Frames advance every 10 ticks and wrap to 1 after the last, so the 4-frame walk runs
        // 1,2,3,4,1 over 40 ticks.
        if (_tick%10 == 0) 
        {
            _currentFrame++;
			if( _currentFrame > _currentAnimation.Length)
			{
				_currentFrame = 1;
			}
	    }
		
		// Frame numbers are 1-based and sprite ids 0-based, hence both subtractions.
		_sprite.spriteId = _currentAnimation[_currentFrame-1]-1;
		
		
		if (_currentAnimationLabel == "high-jump")
		{
			// High jumps spin 15 degrees per tick in the direction last walked.
			_rotation += 15*_rotationDirection;
			UpdateRotation();
		}
	}
	
	private void PlayAnimation(string pLabel)
	{
		// Repeating the current label is ignored, so calling this every tick doesn't restart the
		// animation at frame 1.
		if (pLabel == _currentAnimationLabel)
		{
			return; //we're already playing it!
		}

		_currentAnimationLabel = pLabel;
        _currentAnimation = _animations[_currentAnimationLabel];
        _currentFrame = 1;

		_sprite.spriteId = _currentAnimation[_currentFrame-1]-1;
		
	}

	private void HorizontalMove(float pDelta)
	{
		// Reversing input first damps speed to 70%; e.g. vx 10 with left input gives 10*0.7 - 0.3
		// = 6.7.
		if (Mathf.Sign(_velocity.x)!= Mathf.Sign(pDelta))
		{
			_velocity.x *= 0.7f; //tweak -- decelerate before direction change
		}
		_velocity.x  +=pDelta*0.3f;
		Flip(pDelta<0);
        if (!_inAir)
        {
            PlayAnimation("walk");
			// Only set on the ground, so a high jump spins the way the player walked at takeoff.
			_rotationDirection = pDelta < 0 ? -1 : 1;
        }
	}
	
	public void ForceJump(float pUpwardVelocity)
	{
		InternalJump(pUpwardVelocity);
	}
	
	private void Jump()
	{
		_jumpCount++;
		// Jump power is twice the horizontal speed, at least 12: vx 5 gives 12 (low), vx 8 gives
		// 16 (medium), vx 11 gives 22 (high).
		InternalJump(Mathf.Max(Mathf.Abs(_velocity.x *2), 12)); 
	}
	
	private void InternalJump(float pUpwardVelocity)
	{
		_velocity.y = pUpwardVelocity;
		_inAir = true;
		
		// Up to 12 is low, under 22 medium, 22 and above high.
		if (_velocity.y <= 12)
		{
			PlayAnimation("low-jump");
			PlayRandomPitchedSound( _characterTheme.LowJump );
		}
		else if (_velocity.y < 22)
		{
			PlayAnimation("med-jump");
			PlayRandomPitchedSound( _characterTheme.MediumJump );
		}
		else
		{
			PlayAnimation("high-jump");
			
			// The trail starts only on a high jump made while a combo is running.
			if (_numJumpsInCombo > 0)
			{
				_particleEmitter.enableEmission = true;
				_particleEmitter.Play();
			}
			
			PlayRandomPitchedSound( _characterTheme.HighJump );
		}
	}

	private void DoInput()
	{
		// Keyboard and on-screen controls are ORed, so either source moves the character.
		bool left = InputUtility.IsLeftHeldDown || Game.MovementSlider.IsLeftDown;
		bool right = InputUtility.IsRightHeldDown || Game.MovementSlider.IsRightDown;
		bool jump = InputUtility.IsJumpHeldDown || Game.JumpButton.IsDown || Game.FullscreenJumpButton.IsDown;

		float speed = 1;

		if (DeviceInfo.IsTiltSupported && PlayerProfileRegistry.Instance.ActiveProfile.PreferredControlMethod == GameConstants.ControlMethods.Tilt)
		{
			// Tilt overrides left and right only beyond a 0.05 dead zone, ramping to full speed at
			// 0.18; tilt 0.115 gives (0.115-0.05)/0.13 = 0.5.
			if (Mathf.Abs(Input.acceleration.x)>0.05f)
			{
				left = Input.acceleration.x<0;
				right = Input.acceleration.x>0;
				speed = Mathf.Clamp01((Mathf.Abs(Input.acceleration.x) - 0.05f)/0.13000001f);
			}
		}
		
		
		if (left)
		{
			HorizontalMove(-speed);
		}
		else if (right)
		{
			HorizontalMove(speed);
		}
		else
		{
			// Without horizontal input, x velocity decays 10% per tick.
			_velocity.x *= 0.9f;
		}

		// Jumps only from the ground, so holding jump jumps again on the tick after landing.
		if (jump  && !_inAir)
		{
			Jump();
		}

		// DEBUG jump
		if (Application.isEditor)
		{
			// In the editor, holding F sets the vertical velocity to 10 each step.
			if (Input.GetKey(KeyCode.F))
			{
			    _velocity.y = 10;
			}
		}
	}
	
	private void Flip(bool pFlip)
	{
		// FlipX is set only when the sprite's scale sign differs from the wanted facing.
		if (pFlip)
		{
			if (_sprite.scale.x == 1)
			{
				
				_sprite.FlipX = pFlip;
			}
		}
		if (!pFlip)
		{
			
			if (_sprite.scale.x == -1)
			{
				_sprite.FlipX = pFlip;
			}
		}
	}
	
	private void UpdateRotation()
	{
		_sprite.transform.localRotation = Quaternion.Euler(0,0,_rotation);
	}
	
	private void DoPhysics()
	{
		// Probes sit 11 pixels either side and are taken before the move, so the platform search
		// uses the previous y.
		Vector3 rightSide =_position;
		Vector3 leftSide = _position;
		leftSide.x -= 11;
		rightSide.x +=11;
		
		// Horizontal speed is capped at 12.2 px per tick, falling at 12 and rising at 100.
		_velocity.x = Mathf.Clamp(_velocity.x, -12.2f, 12.2f);
		_velocity.y = Mathf.Clamp(_velocity.y, -12.0f, 100);
		
		_position += _velocity; 
		
		
		// Walls sit at ±235 pixels; a hit reverses x velocity at 90% strength.
		if (_position.x > 235)
		{
			_position.x = 235;
			_velocity.x =	-_velocity.x * 0.9f; //soften impact
		}

		if (_position.x < -235)
		{
			_position.x = -235;
			_velocity.x =	-_velocity.x * 0.9f; //soften impact
		}
		
		if (_inAir)
		{
			// Gravity of 0.8 px per tick² applies only while airborne.
			_velocity.y -= 0.8f;
		}
		
		// floor collision
		Platform platform = Game.GetPlatformBelowHeight(leftSide.y);
		
		if (platform != null)
		{
				
			bool leftInside = false;
			bool rightInside = false;
			
			// A side is supported when the platform top is above the new y, so the character
			// passed through it this tick, and that side's x lies strictly between the platform's
			// start and end.
			if (platform.PixelPosition.y > _position.y)
			{
				if (leftSide.x > platform.GetStartPosition().x)
				{
					if (leftSide.x < platform.GetEndPosition().x)
					{
						leftInside = true;
					}
				}
			}
			
			if (platform.PixelPosition.y > _position.y)
			{
				if (rightSide.x > platform.GetStartPosition().x)
				{
					if (rightSide.x < platform.GetEndPosition().x)
					{
						rightInside = true;
					}
				}
			}
			
			if (leftInside || rightInside)
			{
				// Exactly one side supported means standing on an edge.
				HandleLanding(platform , !(leftInside == rightInside));
			}
			else
			{
				_inAir = true;
			}
			
			
		}
		else 
		{
			_inAir = true;
		}
	}
	
	private void HandleLanding(Platform pPlatform, bool pOnEdge)
	{
		// The step sound plays only when landing faster than 5 px per tick downward.
		if (_velocity.y < -5)
		{
			PlayRandomPitchedSound( _characterTheme.Step );
		}
		
		// Snaps onto the platform top so the next tick starts exactly on it.
		_position.y = pPlatform.GetStartPosition().y;
		_inAir = false;
		_velocity.y = 0;
		_rotation = 0;
		UpdateRotation();
		_particleEmitter.enableEmission = false;
		
		// Under 0.3 px per tick picks a standing pose: edge if one side is supported, chock if
		// more than 200 pixels below the camera, else idle.
		if (Mathf.Abs(_velocity.x)<0.3)
		{
			if (pOnEdge)
			{
				PlayAnimation("edge");
			}
			else if (_position.y < Game.Camera.PixelPosition.y-200)
			{
				PlayAnimation("chock");
			}
			else
			{
				PlayAnimation("idle");
			}
		}
		else
		{
			PlayAnimation("walk");
		}
		
		// Floors gained since the last landing, or -1 if the stored floor fails its check. Floor
		// 10 to 13 gives 3 and extends a combo; 10 to 11 gives 1 and ends it; the same floor gives
		// 0 and leaves the combo and its countdown untouched.
		int diff =  (_lastFloor.IsConsistent)?(pPlatform.FloorNumber-_lastFloor.Value):-1;

		// A skip of two or more floors extends the combo; its start is the floor before the first
		// such jump.
		if (diff > 1)
		{
			_numJumpsInCombo++;

			if (!_inCombo)	// NOT in combo
			{
				_inCombo = true;
				_comboStartFloor = _lastFloor.Value;
			}
			
			Game.ComboMeter.StartCountDown();
		}

		if (diff < 0 || diff == 1)
		{
			EndCombo();
		}
		
		// ACHIEVEMENTS - count jump streaks
		if (_jumpStreakFloorInterval != diff)
		{
			// A streak is a run of landings with the same floor difference; when the difference
			// changes, the finished streak is reported and a new one of length 1 begins.
			PlayerStats stats =PlayerProfileRegistry.Instance.ActiveProfile.Stats;
			stats.RegisterJumpStreak(_jumpStreakFloorInterval,_jumpStreakJumps );
			_jumpStreakJumps = 1;
			_jumpStreakFloorInterval = diff;
		}
		else
		{
			_jumpStreakJumps++;
		}
		
		// ACHIEVEMENTS - floors
		if (pPlatform.FloorNumber != _lastFloor && QuaravelManager.Instance.IsAuthorized) { // new platform landed on
			// only push floor update if last floor consistent, otherwise cheater maybe just racked up a marathon weeks worth of high jumps!
			if (_lastFloor.IsConsistent) 
			{
				// Registered only for a new floor, while authorized, and when the last floor
				// passes its consistency check.
				IcyTowerAchievements.Instance.RegisterFloor(pPlatform.FloorNumber);
				IcyTowerAchievements.Instance.RegisterScore(Score);
			}
		}
		
		// Updated last so the combo and streak logic above sees the previous floor.
		_lastFloor = pPlatform.FloorNumber;
		_highestFloor= Mathf.Max(_highestFloor, _lastFloor.Value);
	}

	private void LoseCombo()
	{
		// The lost length is last floor minus combo start, recorded only while a combo was
		// running.
		Game.ComboMeter.StopCountDown();
		// Recorded on a fall during a combo, before the combo state is cleared.
		if (_inCombo) _lostCombo = _lastFloor.Value-_comboStartFloor;
		_inCombo = false;
		_numJumpsInCombo=0;		
	}
	
	private void EndCombo()
	{
		Game.ComboMeter.StopCountDown();

		// A combo counts only after two or more multi-floor jumps and scores its floors squared,
		// so 10 floors adds 100.
		if (_inCombo && _numJumpsInCombo >=2)
		{
			int comboFloors =  (_lastFloor.IsConsistent)?_lastFloor.Value-_comboStartFloor:0;
			_comboScore += comboFloors*comboFloors;
			_accumulatedComboLength += comboFloors;
			
			if (_highestNoCombo < 0)
			{
				_highestNoCombo = _comboStartFloor;	
			}
			
			// The tier counts the thresholds passed: 30 floors passes 6, 14 and 24 for tier 3;
			// above 249 gives the maximum of 10.
			int reward = 0;
			if (comboFloors > 6) // reward code 1
			{
				reward++;
			}
			
			if (comboFloors > 14) // reward code 2
			{
				reward++;
			}
			
			if (comboFloors > 24) // reward code 3
			{
				reward++;
			}
			
			if (comboFloors > 34) // reward code 4
			{
				reward++;
			}
			
			if (comboFloors > 49) // reward code 5
			{
				reward++;
			}
			
			if (comboFloors > 69) // reward code 6
			{
				reward++;
			}
			
			if (comboFloors > 99) // reward code 7
			{
				reward++;
			}
			
			if (comboFloors > 136) // reward code 8
			{
				reward++;
			}
			
			if (comboFloors > 199) // reward code 9
			{
				reward++;
			}
			if (comboFloors > 249) // reward code 10
			{
				reward++;
			}
			ComboRewardController comboReward = GetComboRewardController();
			comboReward.ShowFrame(reward);			
			
			PlayerProfileRegistry.Instance.ActiveProfile.Stats.RegisterComboWithQuality(reward);
			
			// ACHIEVEMENTS
			IcyTowerAchievements.Instance.RegisterCombo(comboFloors);
			// An inconsistent longest combo is reset to 0 rather than compared.
			_longestCombo = _longestCombo.IsConsistent ? Mathf.Max(_longestCombo.Value, comboFloors) : 0;
			_comboCount ++;
		}
		// Combo state clears whether or not the combo qualified.
		_inCombo = false;
		_numJumpsInCombo=0;		
	}
	
	private ComboRewardController GetComboRewardController() 
	{
		// Fetched once, then parented to the camera so the frame follows the view.
		if (_comboReward == null) 
		{
			_comboReward = _comboRewardClass.gameObject.GetComponent<ComboRewardController>();
			_comboReward.Game = Game;
			_comboReward.transform.parent = Game.Camera.transform;
		}
		return _comboReward;
	}
    private void PlayRandomPitchedSound(AudioClip clip)
    {
		string id = Audio.Play(clip , transform );
		AudioUnit unit = Audio.GetAudioUnit(id);
		
		if (unit != null)
		{
			// Each sound gets a random pitch between 0.95 and 1.15.
			unit.Pitch = Random.Range(0.95f,1.15f);
		}
    }
	
	public void OnComboMeterTimeOut()
	{
		// A timed-out meter ends the combo just as a one-floor landing does.
		EndCombo();
	}
	
	//properties
    public Vector3 Position { get { return _position; } }
	public SecureInt LastFloor { get{ return _lastFloor; }}
	/// <summary>
	/// Ten per floor plus the squared combo lengths: floor 50 with combos of 10 and 5 gives
	/// 500+100+25 = 625.
	/// </summary>
	public int Score { get{return _comboScore.Value + (_lastFloor.Value*10); }}
	public bool ScoreIsConsistent { get{return _comboScore.IsConsistent && _lastFloor.IsConsistent; }}
	public int HighestFloor { get{ return _highestFloor;}}
	public SecureInt LongestCombo { get{return _longestCombo;}}
	public int CurrentCombo { get{return _lastFloor.Value-_comboStartFloor;}} //BAD -- depends on unsecured data!
	public int ComboCount { get{return _comboCount;}}
	public int JumpCount { get{return _jumpCount;}}
	public int LostCombo { get{return _lostCombo;}} //for measuring..
	public int HighestFloorWithoutCombo { get{return _highestNoCombo;}}
	public int AccumulatedComboLength {get{return _accumulatedComboLength;}}
	
	// Inspector references
	[SerializeField] private tk2dSprite _sprite;
	[SerializeField] private ComboRewardController _comboRewardClass;
	[SerializeField] private CharacterTheme _characterTheme;
	//public components
	public GameController Game;

	// internal state
	private int _tick;
	private bool _alive;
	private Vector3 _position;
	private Vector3 _velocity;
	private bool _inAir;
	private float _rotation;
	private int _rotationDirection; // -1: Left, 1: Right
	private int _jumpStreakFloorInterval; 									// ACHIEVEMENTS
	private int _jumpStreakJumps;											// ACHIEVEMENTS
	private ComboRewardController _comboReward;
	private Dictionary<string, int[]> _animations;
	private int [] _currentAnimation;
	private string _currentAnimationLabel;
	private int _currentFrame;
	private bool _inCombo;
	private int _numJumpsInCombo;
	private int _comboStartFloor;
	private int _highestFloor;
	
	
	/// <summary>
	/// SecureInt values carry the consistency check used in HandleLanding, EndCombo and
	/// ScoreIsConsistent, and ints assign to them directly.
	/// </summary>
	private SecureInt _lastFloor=0;
	private SecureInt _comboScore=0;
	private SecureInt _longestCombo = 0;
	private int _comboCount;
	private int _jumpCount;
	private int _lostCombo;
	private int _highestNoCombo;
	private int _accumulatedComboLength;
	private ParticleSystem _particleEmitter;
}
