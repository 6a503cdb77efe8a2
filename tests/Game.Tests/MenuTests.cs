/*
 * Drives the menus through a start session as a player would: a session loads the "Menu" scene,
 * keys and clicks go through its commands, and the asserts read the menu manager, the game's
 * singletons and the text meshes under each screen. Most tests close the daily reward popup with
 * "OK" before clicking anything else. The helpers find objects by name with GameObject.Find, so
 * they only see the active hierarchy. Screens no button leads to are opened with GotoMenu and
 * given the commands' settle frames. The highscore test posts another player's scores straight to
 * the server over HTTP.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using EVDAFEN;
using Quaravel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The menus' jobs as a player does them: the start's "Menu" scene, keys and clicks by object
	// name through the start's commands, results read from the game's objects.
	public class MenuTests
	{
		/// <summary>
		/// Order of the MenuButton children in the MainMenu list's tree, as the first test compares
		/// them.
		/// </summary>
		static readonly string[] MainButtons = { "Quaravel", "Play", "Instructions", "Profile", "Highscore", "Options", "Quit" };

		[Fact]
		public void MainMenuShowsItsButtonsAndReturnOnPlayLoadsTheGame()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			using (Start.Session s = Menu())
			{
				Assert.Equal("MainMenu", MenuManager.Instance.ActiveMenuId);
				Assert.Equal(MainButtons, List("MainMenu").GetComponentsInChildren<MenuButton>().Select(b => b.name));
				Assert.Equal("Play", List("MainMenu").PointingAt());
				Assert.Contains("Welcome back! How high can you climb today?", Texts("Ticker"));

				// With a started session on record, Return on Play goes straight to the "game"
				// level; a first-timer gets the Instructions instead, as the instructions test
				// shows.
				PlayerProfileRegistry.Instance.ActiveProfile.Stats.SessionsStarted = 1;
				s.Commands.Key("Return", 0);
				Assert.Equal("game", Application.loadedLevelName);
			}
		}

		// What an earlier start left: ann's sign-in, a token pack paid but never consumed, and a
		// massive pack forged from its line, which the server refuses.
		[Fact]
		public void StartInitialisesOnceRestoresTheSignInAndCreditsAnOwnedPackOnceVerified()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			TestWorld.Credentials("ann", "secret");
			// Signs in once against the production host so the sign-in is saved for the next
			// start.
			Assert.Equal(AuthorizationResult.Granted, TestWorld.Wait(new Connect(HostConfiguration.ProductionHost, Connect.Options.None).Authorize()));
			GoogleIAB.TestPayNextPurchase = true;
			GoogleIAB.purchaseProduct(IcyTowerClassicProduct.TokenPackSmall.SKU);
			string owned = Path.Combine(Application.temporaryCachePath, "GoogleIAB.owned");
			// Appends a copy of the owned file's text with the small pack's SKU swapped for the
			// massive one, so the file then holds the genuine line and a forged one.
			File.AppendAllText(owned, File.ReadAllText(owned).Replace(IcyTowerClassicProduct.TokenPackSmall.SKU, IcyTowerClassicProduct.TokenPackMassive.SKU));
			EngineHost.Quit();
			// The engine quits and the store's cache is cleared so the next session reads
			// everything back from disk.
			PersistentStore.ClearCache();

			using (Start.Session s = Menu(TestWorld.Server.BaseUrl))
			{
				Assert.NotNull(Services.GetService<IInAppPurchasingService>());
				Assert.NotNull(Services.GetService<IMetricsService>());
				Assert.NotNull(Services.GetService<IInterstitialAdsService>());
				Assert.Equal(4f, LiveSettings.Instance.RescueTimer);
				Assert.True(QuaravelManager.Instance.Initialized);
				TestWorld.Wait(() => QuaravelManager.Instance.UserInfo != null);
				Assert.Equal("ann", QuaravelManager.Instance.UserInfo.Nickname);
				// No product is left owned after start-up, the refused one included.
				Assert.Empty(Services.GetService<IInAppPurchasingService>().GetOwnedProducts());
				// The start-up grant, the genuine pack, and the day's reward once friends' scores are in.
				TestWorld.Wait(() => UnityEngine.Object.FindObjectOfType<FriendBoostPopup>() != null);
				int tokens = HardCurrencyManager.Instance.Amount;
				// 31 tokens: 5 from the start-up grant, 25 from the small pack and 1 for the day's
				// reward with no friends; the massive pack adds nothing.
				Assert.Equal(5 + 25 + 1, tokens);

				s.Commands.Load("game");
				s.Commands.Load("Menu");
				Assert.Equal("MainMenu", MenuManager.Instance.ActiveMenuId);
				// Going to the game and back runs the menu again but grants nothing more, so
				// start-up initialisation happens once.
				Assert.Equal(tokens, HardCurrencyManager.Instance.Amount);
			}
		}

		[Fact]
		public void ArrowsReturnAndClicksOpenTheScreensEscapeComesBackAndQuitTakesTwoPresses()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			using (Start.Session s = Menu())
			{
				s.Commands.Key("DownArrow", 0);
				// From Play, two DownArrows pass Instructions and land on Profile.
				s.Commands.Key("DownArrow", 0);
				Assert.Equal("Profile", List("MainMenu").PointingAt());
				s.Commands.Key("Return", 0);
				Assert.Equal("Profile", MenuManager.Instance.ActiveMenuId);
				s.Commands.Key("Escape", 0);
				Assert.Equal("MainMenu", MenuManager.Instance.ActiveMenuId);

				s.Commands.Click("OK");
				foreach (string button in new[] { "Instructions", "Profile", "Highscore", "Options", "Token Balance" })
				{
					s.Commands.Click(button);
					// The "Token Balance" button opens the screen whose id is "Shop"; every other
					// button opens the screen of its own name.
					Assert.Equal(button == "Token Balance" ? "Shop" : button, MenuManager.Instance.ActiveMenuId);
					s.Commands.Key("Escape", 0);
					Assert.Equal("MainMenu", MenuManager.Instance.ActiveMenuId);
				}

				s.Commands.Key("Escape", 0);
				// On MainMenu the first Escape only moves the pointer to Quit, and a second Escape
				// is needed to request the quit.
				Assert.Equal("Quit", List("MainMenu").PointingAt());
				Assert.False(EngineHost.QuitRequested);
				s.Commands.Key("Escape", 0);
				Assert.True(EngineHost.QuitRequested);
			}
		}

		[Fact]
		public void AFirstTimersPlayShowsTheInstructionsWhosePagesTurnBothWaysAndPlayOnTheLast()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			using (Start.Session s = Menu())
			{
				// The profile has no started session yet, so Return on Play opens the Instructions
				// at page 0.
				s.Commands.Key("Return", 0);
				Assert.Equal("Instructions", MenuManager.Instance.ActiveMenuId);
				Assert.Equal(0, ShownPage());
				s.Commands.Click("OK");
				s.Commands.Key("Return", 0);
				s.Commands.Key("Return", 0);
				s.Commands.Key("Return", 0);
				// OK closes the reward popup, and three Returns turn pages 0 to 3, where the Next
				// label becomes "Play".
				Assert.Equal(3, ShownPage());
				Assert.Equal("Play", Next().text);

				s.Commands.Key("Escape", 0);
				// Escape turns back a page rather than leaving, and the label returns to "Next".
				Assert.Equal(2, ShownPage());
				Assert.Equal("Next", Next().text);
				s.Commands.Key("RightArrow", 0);
				s.Commands.Key("Return", 0);
				Assert.Equal(3, ShownPage());
				s.Commands.Click("Next");
				// Clicking "Next" on the last page loads the game.
				Assert.Equal("game", Application.loadedLevelName);
			}
		}

		[Fact]
		public void ProfileShowsTheSavedStatsAndRankAndItsConnectHintSignsIn()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			TestWorld.Credentials("ann", "secret");
			using (Start.Session s = Menu())
			{
				PlayerStats stats = PlayerProfileRegistry.Instance.ActiveProfile.Stats;
				stats.SessionsCompleted = 3;
				stats.HighestFloor = 120;
				stats.HighestCombo = 10;
				stats.RegisterSpeedupRecord(1, 60);
				// Stats are saved before Profile opens so the screen reads the new values.
				PlayerProfileRegistry.Instance.SaveProfiles();
				s.Commands.Click("OK");
				s.Commands.Click("Profile");

				string[] shown = Texts("Profile");
				// Texts lists each label followed by its value, so the value sits one index after
				// the label.
				Assert.Equal("3", shown[Array.IndexOf(shown, "Games played") + 1]);
				Assert.Equal("120", shown[Array.IndexOf(shown, "Highest floor") + 1]);
				Assert.Equal("10", shown[Array.IndexOf(shown, "Best combo") + 1]);
				Assert.Equal(new[] { "Next rank:", "Reach floor 150", "Make a combo of 15 floors", "Reach floor 65 before the clock speeds up" },
					Texts("Profile/Content/Rank Up"));
				MenuProfile profile = UnityEngine.Object.FindObjectOfType<MenuProfile>();
				Assert.Equal(profile.RankSprite.GetSpriteIdByName("Ranks/2"), profile.RankSprite.spriteId);
				// The Quaravel id text stays hidden while no account is signed in.
				Assert.False(profile.PlayerQuaravelIDText.gameObject.activeSelf);

				s.Commands.Click("Connect Hint");
				s.Commands.Click("OK");
				Assert.False(profile.QuaravelConnectHint.gameObject.activeSelf);
				// Clicking the hint signs in with the credentials file, OK closes the reward
				// popup, and the Quaravel section then shows the login and the server's user id.
				Assert.Equal(new[] { "ann", QuaravelManager.Instance.UserInfo.UserId }, Texts("Profile/Content/Quaravel"));
			}
		}

		// The device's own bests were never put online, so the server's pages append them to the
		// lists where the player has no entry (not Today or This Week: the player has not played).
		[Fact]
		public void HighscoresShowTheLocalBestThenTheServersPagesInEachCategory()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			TestWorld.Credentials("ann", "secret");
			using (Start.Session s = Menu())
			{
				LocalLeaderboardsService local = ItcHighscores.Instance.LocalBoard;
				local.SubmitScore(HighscoreCategory.FLOOR.LeaderboardId, 42);
				local.SubmitScore(HighscoreCategory.SCORE.LeaderboardId, 900);
				local.SubmitScore(HighscoreCategory.COMBO.LeaderboardId, 6);
				s.Commands.Click("OK");
				s.Commands.Click("Highscore");
				// The local page opens on the Floor category: its headers, then the theme's name
				// and the floor best of 42.
				Assert.Equal(new[] { "Local Scores", "Score", "Floor", "Combo", "Harold", "42" }, Texts("Highscore/Content/Local Scores"));
				s.Commands.Click("Score");
				Assert.Equal("900", Texts("Highscore/Content/Local Scores").Last());
				s.Commands.Key("Escape", 0);

				// Another player's bests go on the server: floor 80, score 1500, combo 9.
				PostScores(s.Server.BaseUrl, "bob", 80, 1500, 9);
				// The last round was on this date four years ago: not today either.
				PersistentStore played = PersistentStore.GetInstance(PlayerStats.LastPlayedPersistantStorageKey);
				// The last-played date is today's month and day four years back, so the player
				// drops out of the Daily and Weekly lists.
				played.Set("year", DateTime.UtcNow.Year - 4);
				played.Set("month", DateTime.UtcNow.Month);
				played.Set("day", DateTime.UtcNow.Day);
				// Connect signs in and OK closes its reward popup before Highscore opens again.
				s.Commands.Click("Quaravel");
				s.Commands.Click("OK");
				s.Commands.Click("Highscore");
				Assert.Null(GameObject.Find("Local Scores"));
				string[] ours = { "bob", "1500", "ann", "900" };
				// The server's entry for the other player comes first, then the device's own score
				// of 900 under the signed-in login.
				Assert.Equal(ours, Scores("Friends Scores"));
				Assert.Equal(ours, Scores("All Time Scores"));
				Assert.Equal(new[] { "bob", "1500" }, Scores("Daily Scores"));
				Assert.Equal(new[] { "bob", "1500" }, Scores("Weekly Scores"));
				s.Commands.Click("Combo");
				// Switching to Combo reorders the same pages: the other player's 9, then the local
				// 6.
				Assert.Equal(new[] { "bob", "9", "ann", "6" }, Scores("All Time Scores"));

				// Signed out (as the debug menu does), the local page comes after the server's four;
				// signed in again from there, it goes, and the last page left is centred.
				s.Commands.Key("Escape", 0);
				QuaravelManager.Instance.Disconnect();
				s.Commands.Click("Highscore");
				// Signed out, the local page follows the four server pages, so four RightArrows
				// bring it to the centre at local position zero.
				for (int i = 0; i < 4; i++) s.Commands.Key("RightArrow", 0);
				Assert.Equal(Vector3.zero, GameObject.Find("Local Scores").transform.localPosition);
				s.Commands.Key("Escape", 0);
				s.Commands.Click("Quaravel");
				s.Commands.Click("OK");
				s.Commands.Click("Highscore");
				// Once signed in again the local page is gone and All Time, the last page left, is
				// centred.
				Assert.Equal(Vector3.zero, GameObject.Find("All Time Scores").transform.localPosition);
			}
		}

		// On a desktop the code offers no control method; the volumes outlive the run.
		// Sound with the arrow keys, music by dragging its handle with the mouse.
		[Fact]
		public void OptionsSetTheVolumesWithKeysAndMouseAndTheyAreKeptAcrossStarts()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			using (Start.Session s = Menu())
			{
				s.Commands.Click("OK");
				s.Commands.Click("Options");
				Assert.Equal(new[] { "Volume", "Music", "Languages", "Back" }, List("Options").GetComponentsInChildren<MenuButton>()
					.Where(b => b.transform.parent == List("Options").transform).Select(b => b.name));
				s.Commands.Key("UpArrow", 0);
				s.Commands.Key("UpArrow", 0);
				s.Commands.Key("UpArrow", 0);
				s.Commands.Key("LeftArrow", 0);
				// The two LeftArrows lower the sound slider; the check at the end reads 80.
				s.Commands.Key("LeftArrow", 0);
				Camera camera = MenuManager.Instance.Camera.Camera;
				// Screen position of the music handle's collider centre, as the menu camera sees
				// it.
				Vector3 handle = camera.WorldToScreenPoint(List("Options").transform.Find("Music").GetComponent<MenuSlider>().Button.GetComponent<BoxCollider>().bounds.center);
				EngineHost.SetMousePosition(handle);
				EngineHost.Frame();
				EngineHost.SetMouseButton(0, true);
				// Each change of the mouse's position or button gets its own frame so the slider
				// sees the press, the drag and the release in turn.
				EngineHost.Frame();
				// Dragging 300 pixels left takes the music slider to 0.
				EngineHost.SetMousePosition(handle + Vector3.left * 300f);
				EngineHost.Frame();
				EngineHost.SetMouseButton(0, false);
				EngineHost.Frames(2);
				Assert.Equal(new[] { "80", "0" }, List("Options").GetComponentsInChildren<MenuSlider>().Select(v => v.Text.Text));
			}
			// Resetting the engine on the same data folder reads the volumes back from storage:
			// sound 0.8, music 0 and counted as muted.
			EngineHost.Reset(TestWorld.Data);
			Assert.Equal(0.8f, EVDAFEN.Audio.SoundEffectsVolume, 3);
			Assert.Equal(0f, EVDAFEN.Audio.MusicVolume, 3);
			Assert.True(EVDAFEN.Audio.IsMusicMuted);
			Assert.False(EVDAFEN.Audio.IsSoundEffectsMuted);
		}

		// A second language file: the choice in Options re-lays the shown screen and the hidden
		// MainMenu; ids the file lacks come from the English one.
		[Fact]
		public void ChoosingALanguageInOptionsReLaysTheScreens()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			// The session starts without loading "Menu" so the German file can be registered
			// before the scene's texts are laid out.
			using (Start.Session s = new Start.Session(TestWorld.Data, null, TextWriter.Null))
			{
				EngineHost.RegisterAsset("Languages/de", new TextAsset(System.Text.Encoding.UTF8.GetBytes("gn.back=Zurück\nmm.play=Spielen\nom.language=Sprache\n")));
				s.Commands.Load("Menu");
				s.Commands.Click("OK");
				s.Commands.Click("Options");
				Assert.Equal(new[] { "Language", "English", "Back" }, Texts("Options/Content/Buttons").Skip(2));
				s.Commands.Click("Languages");
				// One click on Languages picks the German file: labels it defines change, and the
				// language button shows that culture's native name.
				Assert.Equal(new[] { "Sprache", new Quaravel.Localisation.QuaravelCultureInfo("de").NativeName, "Zurück" }, Texts("Options/Content/Buttons").Skip(2));
				s.Commands.Key("Escape", 0);
				Assert.Equal("MainMenu", MenuManager.Instance.ActiveMenuId);
				// The hidden MainMenu is re-laid too: "Spielen" comes from the German file, while
				// "Connect" and "Instructions" still come from the English one.
				Assert.Equal(new[] { "Connect", "Spielen", "Instructions" }, Texts("MainMenu/Content/Container/Buttons").Take(3));
			}
		}

		// Nothing routes to these screens; each is shown as its caller would, with GotoMenu.
		[Fact]
		public void ScreensWithNoRouteWorkWhenShown()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			using (Start.Session s = Menu())
			{
				s.Commands.Click("OK");
				Show("Credits");
				Assert.Equal(new[] { "Back", "Credits", "Game design", "The design team" }, Texts("Credits").Take(4));
				s.Commands.Click("Back");
				Assert.Equal("MainMenu", MenuManager.Instance.ActiveMenuId);

				Show("Debug");
				int tokens = HardCurrencyManager.Instance.Amount;
				s.Commands.Click("AddTokens");
				// Each AddTokens press adds 5 tokens.
				Assert.Equal(tokens + 5, HardCurrencyManager.Instance.Amount);
				s.Commands.Click("AddRank");
				s.Commands.Click("AddRank");
				// Two AddRank presses leave the active profile at rank 2.
				Assert.Equal(2, PlayerProfileRegistry.Instance.ActiveProfile.Rank);

				// The plugin's page: its Authenticate button, at the top left, fails (never signed in).
				Show("MenuTesting");
				s.Commands.Click(new Vector3(150f, Start.Scenes.ScreenHeight - 115f, 0f));
				Assert.IsType<Scoreloop.CoreSocial.API.ScoreloopSocialClient>(Social.Active);
				// The behaviour keeps its last error in the private _lastError field, read here by
				// reflection.
				Assert.Equal("Failed to authenticate", typeof(MenuTestingBehaviour).GetField("_lastError", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.GetValue(UnityEngine.Object.FindObjectOfType<MenuTestingBehaviour>()));

				Show("ConfirmExit");
				s.Commands.Click("No");
				Assert.Equal("MainMenu", MenuManager.Instance.ActiveMenuId);

				Show("CharacterSelect");
				Assert.True(UnityEngine.Object.FindObjectOfType<CharacterPreviewer>().gameObject.activeInHierarchy);
				// Picking the character sets the highscore theme and loads the game.
				s.Commands.Click("ch.harold");
				Assert.Equal("Harold", ItcHighscores.Instance.GetThemeName());
				Assert.Equal("game", Application.loadedLevelName);
			}
		}

		/// <summary>
		/// Opens a screen directly, waits the commands' settle frames, and checks that it became
		/// the active menu.
		/// </summary>
		static void Show(string screen)
		{
			MenuManager.Instance.GotoMenu(screen);
			EngineHost.Frames(Start.Commands.SettleFrames);
			Assert.Equal(screen, MenuManager.Instance.ActiveMenuId);
		}

		// A highscore page's rows: names and scores (the player's own score is coloured).
		static string[] Scores(string page)
		{
			// Skip(4) drops the page's first four texts; the regex removes each "^C" with eight
			// hex digits of colour markup, so the player's own row compares as plain text.
			return Texts("Highscore/Content/" + page).Skip(4).Select(t => Regex.Replace(t, @"\^C[0-9A-F]{8}", "")).ToArray();
		}

		// Another player's best floor, score and combo, put on the server through its HTTP.
		static void PostScores(string server, string login, int floor, int score, int combo)
		{
			using (HttpClient http = new HttpClient())
			{
				// Gets a password grant from the server with the MD5 of "secret", so the login
				// must have been made with that password.
				string grant = http.GetStringAsync(server + "/auth/token?grant_type=password&login=" + login + "&md5=" + "secret".MD5()).Result;
				string boards = server + "/v2/resource/leaderboard/" + QuaravelManager.Instance.Connection.ClientId + "/";
				string token = "?access_token=" + JsonNode.Parse(grant)["access_token"];
				foreach (HighscoreCategory category in new[] { HighscoreCategory.FLOOR, HighscoreCategory.SCORE, HighscoreCategory.COMBO })
				{
					int value = category == HighscoreCategory.FLOOR ? floor : category == HighscoreCategory.SCORE ? score : combo;
					// One POST per category with the value as the primary score; .Result blocks,
					// and EnsureSuccessStatusCode throws if the server refuses.
					http.PostAsync(boards + category.LeaderboardId + token, new StringContent("{\"score\":{\"primary\":" + value + "}}")).Result.EnsureSuccessStatusCode();
				}
			}
		}

		// The instruction page that stands in view.
		static int ShownPage()
		{
			Transform[] pages = UnityEngine.Object.FindObjectOfType<MenuInstructions>().Pages;
			// The page in view is the one at local position zero; FindIndex gives -1 while none
			// is.
			return Array.FindIndex(pages, p => p.localPosition == Vector3.zero);
		}

		static tk2dTextMesh Next()
		{
			return GameObject.Find("Instructions").transform.Find("Content/Buttons/Next").GetComponent<tk2dTextMesh>();
		}

		static Start.Session Menu(string server = null)
		{
			Start.Session session = new Start.Session(TestWorld.Data, server, TextWriter.Null);
			session.Commands.Load("Menu");
			return session;
		}

		// The shown texts under a screen's object, in the order of the tree.
		static string[] Texts(string path)
		{
			// Splitting at the first slash only keeps the rest of the path whole for
			// Transform.Find.
			string[] parts = path.Split(new[] { '/' }, 2);
			Transform t = GameObject.Find(parts[0]).transform;
			if (parts.Length > 1)
			{
				t = t.Find(parts[1]);
			}
			// Only meshes whose renderer is enabled count, so hidden texts don't shift the indexes
			// that callers rely on.
			return t.GetComponentsInChildren<tk2dTextMesh>().Where(m => m.GetComponent<Renderer>().enabled).Select(m => m.text).ToArray();
		}

		static TextButtonList List(string screen)
		{
			// The first TextButtonList anywhere under the screen, which the tests use for the
			// pointer and the button order.
			return GameObject.Find(screen).GetComponentInChildren<TextButtonList>();
		}
	}
}
