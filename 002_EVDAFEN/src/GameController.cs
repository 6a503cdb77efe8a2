/*
 * Runs one round of play and moves it between menus. Start links the camera and player back to
 * this object, builds the level and scenery generators, and delays the first RestartGame by 0.1 s.
 * Each fixed step counts play time while running and unpaused, keeps the level and scenery
 * generated around the view, places the particle emitter and refreshes the score text. A fall
 * stops scrolling and the clock and opens the Rescue menu. RevivePlayer resumes play after the
 * menu tween, while OnGameOver submits the round, records stats and opens Postgame. Pausing is
 * expressed only through Time.timeScale.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{

	public ParticleSystem MyParticleEmitter;

	public GameCameraController GameCamera;

	public TouchControlSlider MovementSlider;
	public TouchControlButton JumpButton;
	public TouchControlButton FullscreenJumpButton;
	
	public ComboMeterController ComboMeter;
	public ClockController Clock;
	
	public tk2dTextMesh ScoreDisplay;

	public event System.Action GameRestarted;

	public bool ShouldPauseOnApplicationPause = true;
	
	/// <summary>
	/// Set only in OnGameOver, when both the score and the longest combo check out; RestartGame
	/// does not clear it.
	/// </summary>
	public static bool IsHighscore = false;

	public AudioClip SndFallSmash;
	public tk2dSpriteCollectionData FloorGraphics;
	public tk2dSpriteCollectionData BackgroundGraphics;
	public tk2dSpriteCollectionData ForegroundGraphics;
	public tk2dFontData SignFont;
	public PlayerController PlayerClass;
	
	private bool _gameIsRunning;
	private LevelGenerator _levelGenerator;
	private SceneryGenerator _sceneryGenerator;
	private PlayerController _player;
	private GameCameraController _camera;
	
	/// <summary>
	/// Floor that triggers the next particle burst; it starts at 50 and advances by 50.
	/// </summary>
	private int _nextFullFloor;
	private float _secondsPlayed;
	private int _rescueCount;

	public bool HasUsedRescue
	{
		get { return _rescueCount > 0; }
	}

	public int RescuesUsed
	{
		get { return _rescueCount; }
	}
	
	public LevelGenerator LevelGenerator
	{
		get { return _levelGenerator; }
	}

	private void Start()
	{
		_camera = UnityEngine.Camera.main.GetComponent<GameCameraController>();
		// The camera reads Game.Player every fixed step and Game.Clock on each speedup, so it
		// needs this back-link.
		_camera.Game = this;
		
		_levelGenerator = new LevelGenerator(FloorGraphics, SignFont);
		_sceneryGenerator = new SceneryGenerator(BackgroundGraphics, ForegroundGraphics);

		_player = PlayerClass;
		_player.Game = this;

		Quaravel.Timer.ApplicationPaused += HandleApplicationPause;
		_gameIsRunning = false;
		
		// we have to delay this restart so it craetes new instancese of the pool instances
		Quaravel.Timer.Delay(0.1f, RestartGame);
	}

	private void OnDestroy()
	{
		Quaravel.Timer.ApplicationPaused -= HandleApplicationPause;
	}

	private void HandleApplicationPause ()
	{
		if(ShouldPauseOnApplicationPause)
		{
			Pause();
		}
	}

	public bool IsPaused
	{
		get	{ return Time.timeScale <= 0; }
		set
		{
			if (value)
				Pause();
			else
				Unpause();
		}
	}

	public void Pause()
	{
		if(_gameIsRunning && ! IsPaused && !MenuManager.Instance.IsTweening)
		{
			_player.OnPause();
			
			// Show pause menu
			if( MenuManager.Instance.CurrentMenu.GetComponentInChildren<MenuHud>() != null)
			{
				MenuManager.Instance.GotoMenu("Pause");
			}
			Time.timeScale = 0;
		}
	}

	public void Unpause()
	{
		if( _gameIsRunning && IsPaused && !MenuManager.Instance.IsTweening)
		{
			MenuManager.Instance.GotoMenu("Hud");
		}
		Time.timeScale = 1;
	}

	public PlayerController Player
	{
		get { return _player; }
	}

	public GameCameraController Camera
	{
		get { return _camera; }
	}

	private void FixedUpdate()
	{
		if( _gameIsRunning && ! IsPaused )
		{
			_secondsPlayed += Time.fixedDeltaTime;
		}
		
		UpdateScenery();

		// 240 pixels below the camera's pixel position is the bottom edge of the view, whatever
		// the zoom offset.
		MyParticleEmitter.transform.position = Converter.PixelToWorld( _camera.PixelPosition + Vector3.up * -240);
		
		// Bursts fire at every 50th floor; the count grows with the floor, e.g.
		// 16 * 50 / 50 = 16 particles at floor 50.
		if( _player.LastFloor >= _nextFullFloor )
		{
			MyParticleEmitter.Emit( 16 * _nextFullFloor / 50);
			// Only one threshold is passed per step, so a player who jumps past two gets the
			// second burst on the next step.
			_nextFullFloor += 50;
		}

		ScoreDisplay.text = _player.Score.ToString();
		ScoreDisplay.Commit();
	}
	
	private void UpdateScenery()
	{
		// The level follows the view's top and bottom pixel rows, and the scenery is filled to 480
		// pixels above the camera position.
		_levelGenerator.UpdateToHeight( Converter.WorldToPixel(Camera.WorldTopLeft.y), Converter.WorldToPixel(Camera.WorldBottomRight.y) );
		_sceneryGenerator.UpdateToHeight ( (int)GameCamera.PixelPosition.y + 480 );
	}
	
	public void OnPlayerFell()
	{
		// Scrolling and the clock stop so nothing advances while the Rescue menu is shown.
		_camera.StopScrolling();
		Clock.StopClock();

		MenuManager.Instance.GotoMenu("Rescue");
	}
	
	public void RevivePlayer()
	{
		_rescueCount ++;
		MenuManager.Instance.GotoMenu("Hud");

		// Resuming waits for the Hud's tween-in; the player reappears 280 pixels below the camera
		// position, which is 40 pixels below the view's bottom edge.
		Quaravel.Timer.Delay(MenuManager.Instance.MenuSettings.TweenInTime, ()=>
		{
			_camera.StartScrolling();
			Clock.StartClock();
			Player.ReviveAt(Camera.PixelPosition + Vector3.down * 280);
		});
	}

	public void OnGameOver()
	{
		_gameIsRunning = false;
		
		// The smash effect fires 2 s after game over plus 0.01 s per floor above 50, so floor 250
		// waits 4 s; RestartGame cancels it.
		Invoke("PlayerFloorSmashEffect", 2f + (Mathf.Max(0, _player.LastFloor.Value - 50) * 0.01f));

		// The round is submitted only if both the score and the longest combo are consistent; an
		// inconsistent score is logged instead.
		if (_player.ScoreIsConsistent)
		{
			if (_player.LongestCombo.IsConsistent)
			{
				IsHighscore = EVDAFEN.ItcHighscores.Instance.WouldBeHighscore (EVDAFEN.HighscoreCategory.SCORE.LeaderboardId, _player.Score);
				EVDAFEN.ItcHighscores.Instance.SubmitRound (_player.LastFloor.Value, _player.Score, _player.LongestCombo.Value);
			}
		}
		else
		{
			EVDAFEN.ItcMetrics.LogHack ("Score");
		}
		
		// only record stats if all the data checked out OK
		if (_player.ScoreIsConsistent)
		{
			RecordGameStats();
		}
		
		MenuManager.Instance.GotoMenu("Postgame");
	}

	public int GetSecondsPlayed ()
	{
		return (int)_secondsPlayed;
	}

	private void RecordGameStats()
	{
		EVDAFEN.PlayerStats stats = EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.Stats;
			
		stats.SessionsCompleted ++;
		// Whole seconds only, so 95.7 s adds 1 min 35 s.
		System.TimeSpan thisSession = new System.TimeSpan(0, 0, GetSecondsPlayed());
		stats.TimeSpentPlaying = stats.TimeSpentPlaying.Add( thisSession );
		
		// accumulate values
		stats.AccumulatedFloors += _player.LastFloor.Value;
		stats.AccumulatedScore += _player.Score;
		stats.AccumulatedCombos += _player.ComboCount;

		// If either the stored record or this round's floor is inconsistent, the record is reset
		// to 0 and logged; the score and combo records below follow the same rule.
		if (stats.HighestFloor.IsConsistent && _player.LastFloor.IsConsistent)
		{
			stats.HighestFloor = (Quaravel.SecureInt)Mathf.Max(stats.HighestFloor.Value, _player.LastFloor.Value);
		}
		else
		{
			stats.HighestFloor = (Quaravel.SecureInt)0;
			EVDAFEN.ItcMetrics.LogHack ("Highest Floor");
		}

		if (stats.HighestScore.IsConsistent && _player.ScoreIsConsistent)
		{
			stats.HighestScore = (Quaravel.SecureInt)Mathf.Max(stats.HighestScore.Value, _player.Score);
		}
		else
		{
			stats.HighestScore = (Quaravel.SecureInt)0;
			EVDAFEN.ItcMetrics.LogHack ("Highest Score");
		}

		if (stats.HighestCombo.IsConsistent && _player.LongestCombo.IsConsistent)
		{
			stats.HighestCombo = (Quaravel.SecureInt)Mathf.Max (stats.HighestCombo.Value, _player.LongestCombo.Value);
		}
		else
		{
			EVDAFEN.ItcMetrics.LogHack ("Highest Combo");
			stats.HighestCombo = (Quaravel.SecureInt)0;
		}

		stats.TimesJumped += _player.JumpCount;
		stats.HighestLostCombo = Mathf.Max( stats.HighestLostCombo, _player.LostCombo );
		stats.HighestFloorWithoutCombos = Mathf.Max( stats.HighestFloorWithoutCombos, _player.HighestFloorWithoutCombo );
		// Rounds with no combos leave the average alone and avoid dividing by a zero ComboCount.
		// For example, an average of 4 over 2 earlier sessions, with SessionsCompleted now 3 and
		// 10 combos totalling 70, gives (4*2 + 7) / 3 = 5.
		if( _player.ComboCount > 0 )
		{
			// SessionsCompleted was already incremented, so the old average is weighted by the
			// previous count, one less than the new one.
			stats.AverageComboLength = (stats.AverageComboLength * (stats.SessionsCompleted - 1) + (float)_player.AccumulatedComboLength/(float)_player.ComboCount) / stats.SessionsCompleted;
		}
		EVDAFEN.PlayerProfileRegistry.Instance.SaveProfiles();
	}

	private void PlayerFloorSmashEffect()
	{
		GameCamera.Shake( 0.5f, new Vector2( 0, 7 ) );
		EVDAFEN.Audio.Play("fallsmash",SndFallSmash);
	}

	public void RestartGame()
	{
		// Clears a smash effect still pending from the previous round's game over.
		CancelInvoke("PlayerFloorSmashEffect");
		
		_nextFullFloor = 50;
		_rescueCount = 0;
		_secondsPlayed = 0;
		
		// reset particles
		MyParticleEmitter.Stop();
		MyParticleEmitter.Clear();
		
		// The camera resets first so the scenery update reads the restart height.
		_camera.Restart();
		UpdateScenery();
		_levelGenerator.Restart();
		_sceneryGenerator.Restart();
		_player.Restart();
		
		Clock.Restart();
		ComboMeter.Restart();

		// Set after all resets so play time and pausing apply only to the new round.
		_gameIsRunning = true;
		
		EVDAFEN.PlayerStats stats = EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.Stats;
		// Counted on every restart, including the delayed one from Start.
		stats.SessionsStarted ++;
		
		if(GameRestarted != null)
		{
			GameRestarted();
		}
		
		IcyTowerAchievements.Instance.CheckTotalJumpaholicAchievement();
	}

	public Platform GetPlatformBelowHeight(float pHeight)
	{
		return _levelGenerator.GetPlatformBelowHeight(pHeight);
	}
}
