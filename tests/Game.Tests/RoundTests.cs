using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EVDAFEN;
using Quaravel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// A round in the start's "game" scene, played at the keys as a player would, with the results
	// read from the game's objects.
	public class RoundTests
	{
		Start.Session _session;
		GameController _game;

		[Fact]
		public void PlayClimbsTheScrollingTowerWithSignsCombosAndTheClockUntilAFall()
		{
			if (Sandbox.Run(this)) return;
			StartRound();
			// The background's lowest segment starts at the view's bottom (within the camera's
			// pixel of sway), leaving no gap below it.
			float lowest = GameObject.Find("Background").GetComponentsInChildren<tk2dSprite>().Min(s => s.transform.position.y);
			Assert.True(lowest < _game.Camera.WorldBottomRight.y + Converter.PixelToWorld(1f));
			PlayerStats stats = PlayerProfileRegistry.Instance.ActiveProfile.Stats;
			stats.SessionsCompleted = 1;
			stats.AverageComboLength = 2f;
			Climber bot = new Climber(_game, true);
			bool sign = false, meter = false, hurry = false;
			int combos = 0, length = 0, squares = 0;
			ComboRewardController badge = null;
			float shown = 0f;
			while (Menu == "Hud" && Time.frameCount < 8000)
			{
				bot.Step();
				// The badge shrinks by a tenth a step over its last 10 steps to 0; drawn a step
				// behind, it is last seen at 0.2.
				if (badge != null)
				{
					Assert.True(badge.gameObject.activeSelf || shown == 0f || Mathf.Abs(shown - 0.2f) < 0.001f);
					shown = badge.gameObject.activeSelf ? badge.Sprite.transform.localScale.x : 0f;
				}
				Platform ten = bot.Platform(10);
				sign |= ten != null && ten.GetComponentInChildren<tk2dTextMesh>().text == "10" && ten.GetComponentInChildren<tk2dTextMesh>().GetComponent<Renderer>().enabled;
				// The meter shows the combo's floors while its bar runs down.
				ComboMeterController comboMeter = _game.ComboMeter;
				meter |= _game.Player.CurrentCombo >= 2 && comboMeter.ComboNumberObject.activeSelf && comboMeter.FloorCounter.text == _game.Player.CurrentCombo.ToString()
					&& comboMeter.ComboMaskObject.transform.localScale.y > 0.5f;
				hurry |= _game.Clock.HurryUpScroller.gameObject.activeSelf;
				if (_game.Player.ComboCount > combos)
				{
					combos++;
					int floors = _game.Player.AccumulatedComboLength - length;
					length += floors;
					squares += floors * floors;
					// The badge below the camera shows the combo's tier: one for each threshold passed.
					badge = _game.Camera.GetComponentInChildren<ComboRewardController>();
					Assert.Equal(new[] { 6, 14, 24, 34, 49, 69, 99, 136, 199, 249 }.Count(t => floors > t), badge.Sprite.spriteId);
				}
			}
			Assert.Equal("Rescue", Menu);
			Assert.True(_game.Player.Position.y < _game.Camera.PixelPosition.y - 480f);
			Assert.InRange(_game.Player.LastFloor.Value, 30, 1000);
			Assert.True(sign && meter && hurry);
			Assert.InRange(_game.Player.LongestCombo.Value, 7, 100);
			Assert.Equal(10 * _game.Player.LastFloor.Value + squares, _game.Player.Score);
			Assert.Equal(_game.Player.Score.ToString(), _game.ScoreDisplay.text);
			Assert.InRange(stats.GetSpeedupRecord(1), 5, 1000);

			// The round's mean combo length is averaged with the one earlier round's.
			TestWorld.Wait(() => Menu == "Postgame", 5 * 50);
			Assert.Equal((2f + (float)length / combos) / 2f, stats.AverageComboLength, 4);
		}

		[Fact]
		public void PauseStopsTimeAndResumesRestartsOrQuitsToTheMenu()
		{
			if (Sandbox.Run(this)) return;
			StartRound();
			Climber bot = new Climber(_game, false);
			bot.ClimbTo(6);
			_session.Commands.Key("P", 0);
			Assert.Equal("Pause", Menu);
			Assert.Equal(0f, Time.timeScale);
			Vector3 player = _game.Player.Position, camera = _game.Camera.PixelPosition;
			int seconds = _game.GetSecondsPlayed();
			EngineHost.Frames(200);
			Assert.Equal(player, _game.Player.Position);
			Assert.Equal(camera, _game.Camera.PixelPosition);
			Assert.Equal(seconds, _game.GetSecondsPlayed());

			_session.Commands.Click("Pause_Resume");
			Assert.Equal("Hud", Menu);
			Assert.Equal(1f, Time.timeScale);
			EngineHost.Frames(100);
			Assert.NotEqual(camera, _game.Camera.PixelPosition);

			_session.Commands.Key("Escape", 0);
			_session.Commands.Click("Pause_Restart");
			Assert.Equal("Hud", Menu);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0, _game.Player.LastFloor.Value);
			Assert.Equal(200f, _game.Camera.PixelPosition.y);
			Assert.Equal(1, PlayerProfileRegistry.Instance.ActiveProfile.Stats.SessionsQuit);

			_session.Commands.Key("P", 0);
			_session.Commands.Click("Pause_Menu");
			Assert.Equal("Menu", Application.loadedLevelName);
			Assert.Equal("MainMenu", Menu);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void RescueSpendsDoublingTokensToReviveOrOpensTheShopAndNoEndsTheRoundOnceEvenAsItsCountdownRunsOut()
		{
			if (Sandbox.Run(this)) return;
			StartRound();
			Climber bot = new Climber(_game, false);
			bot.ClimbTo(6);
			bot.Fall();
			MenuRescue rescue = UnityEngine.Object.FindObjectOfType<MenuRescue>();
			int tokens = HardCurrencyManager.Instance.Amount;
			Assert.Equal(4, int.Parse(rescue.ClockText.text));
			Assert.Equal(" x 1", rescue.TokenCost.Text);

			_session.Commands.Click("Yes");
			Assert.Equal(tokens - 1, HardCurrencyManager.Instance.Amount);
			Assert.Equal("Hud", Menu);
			Assert.Equal(1, _game.RescuesUsed);
			// Back 280 px below the camera, jumping up into view.
			TestWorld.Wait(() => _game.Player.Position.y > _game.Camera.PixelPosition.y - 280f);

			bot.Fall();
			Assert.Equal(" x 2", rescue.TokenCost.Text);
			HardCurrencyManager.Instance.Spend(HardCurrencyManager.Instance.Amount - 1);
			_session.Commands.Click("Yes");
			Assert.Equal("Shop", Menu);
			Assert.Equal(1, HardCurrencyManager.Instance.Amount);
			_session.Commands.Click("Back");
			Assert.Equal("Rescue", Menu);
			// No with a sixth of a second left, while the menu tweens out as the countdown ends.
			TestWorld.Wait(() => rescue.ClockText.text == "1", 4 * 50);
			EngineHost.Frames(41);
			_session.Commands.Click("No");
			TestWorld.Wait(() => Menu == "Postgame", 50);
			EngineHost.Frames(50);
			Assert.Equal(1, PlayerProfileRegistry.Instance.ActiveProfile.Stats.SessionsCompleted);
		}

		[Fact]
		public void PostgameShowsTheRoundRecordsItAndPlaysAgainOrGoesToTheMenu()
		{
			if (Sandbox.Run(this)) return;
			StartRound();
			SignIn();
			Climber bot = new Climber(_game, false);
			bot.ClimbTo(50);
			bot.Fall();
			_session.Commands.Click("No");
			Assert.Equal("Postgame", Menu);
			MenuPostgame postgame = UnityEngine.Object.FindObjectOfType<MenuPostgame>();
			PlayerController player = _game.Player;
			int floor = player.LastFloor.Value, score = player.Score, combo = player.LongestCombo.Value;
			List<string> texts = postgame.TextField.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).ToList();
			Assert.Contains(score.ToString(), texts);
			Assert.Contains(floor.ToString(), texts);
			Assert.Contains(combo.ToString(), texts);
			Assert.Equal(postgame.HeaderSprite.GetSpriteIdByName("graffiti/10"), postgame.HeaderSprite.spriteId);
			Assert.True(postgame.RankSprite.gameObject.activeSelf);
			Assert.Equal(postgame.RankSprite.GetSpriteIdByName("Ranks/1"), postgame.RankSprite.spriteId);
			Assert.Equal(score, ItcHighscores.Instance.LocalBoard.GetScoresSync(HighscoreCategory.SCORE.LeaderboardId, 1, 0, 0)[0].Score);
			Assert.Equal(score, OnServer(HighscoreCategory.SCORE));
			Assert.Equal(floor, OnServer(HighscoreCategory.FLOOR));
			Assert.Equal(combo, OnServer(HighscoreCategory.COMBO));

			_session.Commands.Click("PlayAgain");
			Assert.Equal("Hud", Menu);
			Assert.Equal(0, player.LastFloor.Value);
			QuaravelManager.Instance.Disconnect();
			bot.ClimbTo(6);
			bot.Fall();
			_session.Commands.Click("No");
			Assert.Equal("Postgame", Menu);
			Assert.Equal(postgame.HeaderSprite.GetSpriteIdByName("graffiti/11"), postgame.HeaderSprite.spriteId);
			Assert.False(postgame.RankSprite.gameObject.activeSelf);
			Assert.True(QuaravelManager.Instance.Connection.Leaderboards.HasUnsyncedScores);
			_session.Commands.Click("Menu");
			Assert.Equal("Menu", Application.loadedLevelName);

			// The next start loads the profile that the rounds saved.
			Quit();
			EngineHost.Reset(TestWorld.Data);
			PersistentStore.ClearCache();
			PlayerProfile profile = ((PlayerProfileRegistry)Activator.CreateInstance(typeof(PlayerProfileRegistry), true)).ActiveProfile;
			Assert.Equal(floor, profile.Stats.HighestFloor.Value);
			Assert.Equal(score, profile.Stats.HighestScore.Value);
			Assert.Equal(2, profile.Stats.SessionsCompleted);
			Assert.Equal(1, profile.Rank);
		}

		[Fact]
		public void TokensAreGrantedOnceShownOnTheHudKeptAcrossStartsAndOpenTheShop()
		{
			if (Sandbox.Run(this)) return;
			StartRound();
			int grant = CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.StartupHC;
			Assert.Equal(grant, HardCurrencyManager.Instance.Amount);
			tk2dTextMesh hud = GameObject.Find("Hud").GetComponentInChildren<TokenBalance>().GetComponent<tk2dTextMesh>();
			Assert.Equal(grant.ToString(), hud.text);
			Assert.False(HardCurrencyManager.Instance.Spend(grant + 1));
			Assert.True(HardCurrencyManager.Instance.Spend(2));
			HardCurrencyManager.Instance.Earn(3);
			EngineHost.Frame();
			Assert.Equal((grant + 1).ToString(), hud.text);

			_session.Commands.Load("Menu");
			_session.Commands.Click("OK");
			int tokens = HardCurrencyManager.Instance.Amount;
			_session.Commands.Click("Token Balance");
			Assert.Equal("Shop", Menu);

			Quit();
			EngineHost.Reset(TestWorld.Data);
			PersistentStore.ClearCache();
			Assert.Equal(tokens, new HardCurrencyManager().Amount);
		}

		[Fact]
		public void AchievementsForFloorsAndRescuesAreStoredAwardedAndScrolledIn()
		{
			if (Sandbox.Run(this)) return;
			StartRound();
			SignIn();
			PersistentStore store = PersistentStore.GetInstance("achievements");
			Climber bot = new Climber(_game, false);
			bot.ClimbTo(20);
			Assert.False(store.GetBool("22"));
			bot.ClimbTo(25);
			Assert.True(store.GetBool("22"));
			Assert.Contains("Climbing King", Scrolled());
			TestWorld.Wait(() => OnServer().Contains(22));

			// Nine rescues taken before: this round's is the tenth.
			PlayerProfileRegistry.Instance.ActiveProfile.LifetimeRescuesTaken = 9;
			bot.Fall();
			_session.Commands.Click("Yes");
			Assert.True(store.GetBool("50"));
			Assert.Contains("12%", Scrolled());
			TestWorld.Wait(() => OnServer().Contains(50));
		}

		string Menu
		{
			get { return MenuManager.Instance.ActiveMenuId; }
		}

		// The start's "game" scene, its round running under the Hud; the server is the start's
		// stand-in, and the editor's credentials are there to sign in with. Random is seeded so
		// that the tower is the same each time.
		void StartRound()
		{
			TestWorld.Engine();
			TestWorld.Credentials("ann", "secret");
			_session = new Start.Session(TestWorld.Data, null, TextWriter.Null);
			Sandbox.Finished += Quit;
			UnityEngine.Random.seed = 7;
			_session.Commands.Load("game");
			_game = UnityEngine.Object.FindObjectOfType<GameController>();
			Assert.Equal("Hud", Menu);
		}

		// As the Connect button does, with the editor's credentials: a new account, whose reward
		// popup is closed with its OK.
		void SignIn()
		{
			Async<AuthorizationResult> connecting = QuaravelManager.Instance.Connect();
			TestWorld.Wait(() => UnityEngine.Object.FindObjectOfType<QuaravelRewardPopup>() != null);
			_session.Commands.Click("OK");
			Assert.Equal(AuthorizationResult.Granted, TestWorld.Wait(connecting));
		}

		void Quit()
		{
			if (_session != null)
			{
				_session.Dispose();
				_session = null;
			}
		}

		static int OnServer(HighscoreCategory category)
		{
			return TestWorld.Wait(QuaravelManager.Instance.GetScores(category, LeaderboardViewType.Alltime)).Max(e => e.Score);
		}

		static List<int> OnServer()
		{
			return TestWorld.Wait(QuaravelManager.Instance.Connection.Backend.GetAchievements());
		}

		// The texts of the achievement scrollers on screen.
		static List<string> Scrolled()
		{
			return UnityEngine.Object.FindObjectsOfType<AchievementScroller>().SelectMany(a => a.GetComponentsInChildren<tk2dTextMesh>()).Select(t => t.text).ToList();
		}

		// A player at the keys: steps up a floor at a time, walking under the next platform before
		// it jumps, and in the air steers onto the platform it comes down to. Going for combos, it
		// runs and jumps high from a floor wide enough for a run-up, comes down near the first end
		// of a platform and runs on into the next high jump.
		class Climber
		{
			readonly GameController _game;
			Vector3 _last;
			bool _jumping;
			int _run = 1;
			int _floor;
			int _from;
			readonly bool _combos;

			public Climber(GameController game, bool combos)
			{
				_game = game;
				_combos = combos;
			}

			public void ClimbTo(int floor)
			{
				for (int i = 0; i < 3000 && _game.Player.LastFloor.Value < floor; i++)
				{
					Step();
				}
				Assert.InRange(_game.Player.LastFloor.Value, floor, floor + 3);
				Keys(0, false);
				EngineHost.Frame();
			}

			// Stands still while the tower scrolls on, until the player drops out of view.
			public void Fall()
			{
				Keys(0, false);
				TestWorld.Wait(() => MenuManager.Instance.ActiveMenuId == "Rescue", 5000);
				EngineHost.Frames(Start.Commands.SettleFrames);
			}

			static void Keys(int dir, bool jump)
			{
				EngineHost.HoldKey(KeyCode.LeftArrow, dir < 0);
				EngineHost.HoldKey(KeyCode.RightArrow, dir > 0);
				EngineHost.HoldKey(KeyCode.Space, jump);
			}

			public void Step()
			{
				PlayerController player = _game.Player;
				Vector3 p = player.Position;
				float vx = p.x - _last.x;
				float vy = p.y - _last.y;
				_last = p;
				int floor = player.LastFloor.Value;
				if (floor != _floor)
				{
					_from = _floor;
					_floor = floor;
				}
				Platform here = Platform(floor);
				Platform next = Platform(floor + 1);
				bool grounded = here != null && p.y <= floor * 80 + 0.01f && p.y >= floor * 80 - 2.5f && vy <= 0.01f;
				_jumping &= p.y <= floor * 80 + 1f;
				int dir = 0;
				if ((grounded || _jumping) && next != null)
				{
					float left = Mathf.Max(here.GetStartPosition().x - 11f, -235f);
					float right = Mathf.Min(here.GetEndPosition().x + 11f, 235f);
					float a = Mathf.Max(next.GetStartPosition().x, -235f) + 4f;
					float b = Mathf.Min(next.GetEndPosition().x, 235f) - 4f;
					if (_combos && right - left > 400f)
					{
						float room = _run > 0 ? right - p.x : p.x - left;
						if (room < 30f && Mathf.Abs(vx) < 2f)
						{
							_run = -_run;
						}
						dir = _run;
						_jumping |= Mathf.Abs(vx) >= 11f;
					}
					else if (_combos && floor - _from >= 2 && Mathf.Abs(vx) >= 1f)
					{
						dir = vx > 0f ? 1 : -1;
						float room = dir > 0 ? right - p.x : p.x - left;
						_jumping |= Mathf.Abs(vx) >= 11f || room < Mathf.Max(16f, Mathf.Abs(vx) * 3f);
					}
					else
					{
						dir = p.x < a ? 1 : p.x > b ? -1 : 0;
						float room = dir > 0 ? right - p.x : p.x - left;
						_jumping |= dir == 0 || room < Mathf.Max(16f, Mathf.Abs(vx) * 3f);
					}
				}
				else
				{
					float apex = vy > 0f ? p.y + vy * vy / 1.6f : p.y;
					Platform target = null;
					int f = Mathf.FloorToInt(apex / 80f);
					for (; f >= 0 && target == null; f--)
					{
						target = Platform(f);
					}
					if (target != null)
					{
						float centre = (target.GetStartPosition().x + target.GetEndPosition().x) / 2f;
						float want = Mathf.Clamp((centre - p.x) * 0.15f, -8f, 8f);
						if (_combos && f + 1 >= floor + 2)
						{
							// A combo jump comes down near the platform's first end, running on
							// for the next one.
							float aim = vx >= 0f ? target.GetStartPosition().x + 40f : target.GetEndPosition().x - 40f;
							want = (vx >= 0f) == (aim > p.x) ? Mathf.Clamp((aim - p.x) * 0.15f, -8f, 8f) : 0f;
							if (Mathf.Abs(want) < 4f)
							{
								want = vx >= 0f ? 4f : -4f;
							}
						}
						dir = vx < want - 0.3f ? 1 : vx > want + 0.3f ? -1 : 0;
					}
				}
				Keys(dir, _jumping);
				EngineHost.Frame();
			}

			public Platform Platform(int floor)
			{
				Platform platform = _game.LevelGenerator.GetPlatformBelowHeight(floor * 80);
				return platform != null && platform.FloorNumber == floor ? platform : null;
			}
		}
	}
}
