using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using EVDAFEN;
using Quaravel;
using Quaravel.DebugTools;
using Quaravel.DeltaDNA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The online jobs (shop, Quaravel account, friends, offline queue, analytics, debug menu), each
	// played through the start's scenes as a player would, against the start's server stand-in.
	public class OnlineTests
	{
		[Fact]
		public void ShopPaysOnlyVerifiedPacksAndReconcilesOneLeftWhileTheServerWasDown()
		{
			if (Sandbox.Run(this)) return;
			using (Start.Session session = StartMenu())
			{
				Start.Commands c = session.Commands;
				IInAppPurchasingService store = Services.GetService<IInAppPurchasingService>();
				int tokens = Tokens;
				c.Click("Token Balance");
				Assert.Equal("Shop", Menu);
				Assert.Equal(store.GetReadablePrice(IcyTowerClassicProduct.TokenPackSmall.SKU), Text("Shop/Content/Pack Small/Price"));

				// Unpaid: the purchase fails and the shop goes back.
				c.Click("Pack Small");
				Assert.Equal("MainMenu", Menu);
				Assert.Equal(tokens, Tokens);

				c.Click("Token Balance");
				GoogleIAB.TestPayNextPurchase = true;
				c.Click("Pack Small");
				Assert.Equal(tokens += 25, Tokens);
				Assert.Empty(store.GetOwnedProducts());
				TestWorld.Wait(() => Uploaded("transaction"));

				// The server goes down while the store pays: the error popup, no tokens, kept for later.
				BuyWhileTheServerGoesDown(session, "Pack Medium");
				Assert.Equal(tokens, Tokens);

				// Back up: MainMenu reconciles it when it shows; the tokens come with the popup's OK.
				session.Server.Start();
				c.Click("Profile");
				c.Key("Escape", 0);
				Assert.Equal("MainMenu", Menu);
				Assert.NotNull(GameObject.Find("IAPReconciledPopup(Clone)"));
				c.Click("OK");
				Assert.Equal(tokens + 100, Tokens);
				Assert.False(QuaravelManager.Instance.Connection.Payments.HasUnreconciledProducts);
				Assert.Empty(store.GetOwnedProducts());
			}
		}

		[Fact]
		public void APurchaseLeftUnverifiedWhileTheServerWasDownIsReconciledAtTheNextStart()
		{
			if (Sandbox.Run(this)) return;
			using (Start.Session session = StartMenu())
			{
				BuyWhileTheServerGoesDown(session, "Pack Medium");
				Environment.SetEnvironmentVariable("ONLINE_TESTS_TOKENS", Tokens.ToString());
			}
			Restart(nameof(NextStartReconcilesThePurchase));
		}

		void NextStartReconcilesThePurchase()
		{
			int tokens = int.Parse(Environment.GetEnvironmentVariable("ONLINE_TESTS_TOKENS"));
			using (Start.Session session = new Start.Session(Environment.CurrentDirectory, null, TextWriter.Null))
			{
				session.Commands.Load("Menu");
				Assert.Equal("100", Text("IAPReconciledPopup(Clone)/Amount"));
				session.Commands.Click("OK");
				Assert.Equal(tokens + 100, Tokens);
				Assert.False(QuaravelManager.Instance.Connection.Payments.HasUnreconciledProducts);
				Assert.Empty(Services.GetService<IInAppPurchasingService>().GetOwnedProducts());
			}
		}

		[Fact]
		public void QuaravelAccountConnectsFromMainMenuAndProfileWithTheCredentialsFile()
		{
			if (Sandbox.Run(this)) return;
			using (Start.Session session = StartMenu("ann", "secret"))
			{
				Start.Commands c = session.Commands;
				Assert.Equal("Connect", Text("MainMenu/Content/Container/Buttons/Quaravel"));
				int tokens = Tokens;
				c.Click("Quaravel");
				Assert.True(QuaravelManager.Instance.IsAuthorized);
				Assert.Equal("10", Text("QuaravelRewardPopup(Clone)/Amount"));
				c.Click("OK");
				Assert.Null(GameObject.Find("QuaravelRewardPopup(Clone)"));
				Assert.Equal(tokens + 10, Tokens);
				Assert.Equal("Open Quaravel", Text("MainMenu/Content/Container/Buttons/Quaravel"));

				// Open Quaravel: the editor's sign-in has no app to open; the upgrade has no module.
				c.Click("Quaravel");
				Assert.Equal("MainMenu", Menu);
				Assert.Equal(SimpleSignupUpgradeResult.Failed, TestWorld.Wait(QuaravelManager.Instance.UpgradeSimpleSignupAccount()));

				c.Click("Profile");
				UserInfo ann = QuaravelManager.Instance.UserInfo;
				Assert.Equal("ann", Text("Profile/Content/Quaravel/Name"));
				Assert.Equal(ann.UserId, Text("Profile/Content/Quaravel/Id"));
				Assert.Null(TestWorld.Wait(QuaravelManager.Instance.GetLocalUserAvatar()));
				MenuProfile profile = UnityEngine.Object.FindObjectOfType<MenuProfile>();
				Assert.Same(profile.PortraitQuaravel, profile.PlayerQuaravelPortrait.material.mainTexture);

				// Disconnect (on the Debug screen, which no button leads to), then connect again from
				// Profile's hint: not the first connection, so no popup and no second reward.
				MenuManager.Instance.GotoMenu("Debug");
				EngineHost.Frames(Start.Commands.SettleFrames);
				c.Click("QuaravelDisconnect");
				Assert.False(QuaravelManager.Instance.IsAuthorized);
				Assert.Null(QuaravelManager.Instance.UserInfo);
				c.Click("Back");
				c.Click("Profile");
				Assert.Null(GameObject.Find("Name"));
				c.Click("Connect Hint");
				Assert.True(QuaravelManager.Instance.IsAuthorized);
				Assert.Null(GameObject.Find("QuaravelRewardPopup(Clone)"));
				Assert.Equal(tokens + 10, Tokens);
				Assert.Equal("ann", Text("Profile/Content/Quaravel/Name"));
				Assert.Equal(ann.UserId, QuaravelManager.Instance.UserInfo.UserId);
			}
		}

		[Fact]
		public void AReturningPlayerIsStillSignedInAndFindsTheServersScores()
		{
			if (Sandbox.Run(this)) return;
			using (Start.Session session = StartMenu("ann", "secret"))
			{
				session.Commands.Click("Quaravel");
				session.Commands.Click("OK");
				TestWorld.Wait(QuaravelManager.Instance.SubmitScore(HighscoreCategory.SCORE, 130));
			}
			Restart(nameof(NextStartIsStillSignedIn));
		}

		// The next start on the same data folder: its own stand-in, with the state that the first left there.
		void NextStartIsStillSignedIn()
		{
			using (Start.Session session = new Start.Session(Environment.CurrentDirectory, null, TextWriter.Null))
			{
				session.Commands.Load("Menu");
				session.Commands.Click("Profile");
				Assert.Equal("ann", Text("Profile/Content/Quaravel/Name"));
				LeaderboardEntry best = TestWorld.Wait(QuaravelManager.Instance.GetScores(HighscoreCategory.SCORE, LeaderboardViewType.Alltime)).Single();
				Assert.Equal(130, best.Score);
			}
		}

		[Fact]
		public void AWrongPasswordIsDeniedAndTheShopStillOffersToConnect()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			using (Start.Session session = new Start.Session(TestWorld.Data, null, TextWriter.Null))
			{
				SignUp(session, "ann", "secret", null, 0);
				TestWorld.Credentials("ann", "wrong");
				Start.Commands c = session.Commands;
				c.Load("Menu");
				c.Click("OK");
				c.Click("Token Balance");
				string offer = Text("Shop/Content/Pack Quaravel/Label");
				c.Click("Pack Quaravel");
				Assert.False(QuaravelManager.Instance.IsAuthorized);
				Assert.Equal("Shop", Menu);
				Assert.Equal(offer, Text("Shop/Content/Pack Quaravel/Label"));
				Assert.Null(GameObject.Find("QuaravelRewardPopup(Clone)"));
			}
		}

		[Fact]
		public void FriendsWhoClimbedHigherAreInTheTickerTheDailyBoostAndOnTheTower()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			using (Start.Session session = new Start.Session(TestWorld.Data, null, TextWriter.Null))
			{
				TestWorld.Credentials("ann", "secret");
				string floors = HighscoreCategory.FLOOR.LeaderboardId;
				SignUp(session, "bob", "b", floors, 3);
				SignUp(session, "cid", "c", floors, 40);
				SignUp(session, "ann", "secret", floors, 1);
				// Ann signed in at an earlier run.
				Assert.Equal(AuthorizationResult.Granted, TestWorld.Wait(QuaravelManager.Instance.Connection.Authorize()));
				Start.Commands c = session.Commands;
				c.Load("Menu");
				Assert.Equal(2, QuaravelFriendsManager.Instance.FriendCount);
				string[] ticker = UnityEngine.Object.FindObjectsOfType<TickerMessage>().OrderBy(m => m.transform.localPosition.x)
					.Select(m => m.GetComponent<tk2dTextMesh>().text).ToArray();
				Assert.Equal(new[] { "cid beat your score with 40!", "bob beat your score with 3!" }, ticker.Take(2));
				Assert.Equal(10, ticker.Length);
				// The daily reward is boosted by one token a friend.
				Assert.Equal("3", Text("FriendBoostPopup(Clone)/Amount"));
				c.Click("OK");
				// The first menu checked three times (at sign-in and at two enables): the next reports no one.
				c.Load("Menu");
				Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<TickerMessage>().Length);

				GameController game = PlayRound(c);
				// Above the view, the markers wait stacked in the corner, lowest floor lowest; from floor
				// 5 the tower scrolls, and bob's floor goes down the screen, his marker with it.
				FriendScoreIndicator[] markers = UnityEngine.Object.FindObjectsOfType<FriendScoreIndicator>().OrderBy(m => m.transform.position.y).ToArray();
				Assert.Equal(new[] { "1", "3", "40" }, markers.Select(m => m.ScoreText.text));
				Camera gameCamera = game.Camera.GetComponent<Camera>();
				Camera menuCamera = UnityEngine.Object.FindObjectOfType<FriendScoreOrganizer>().MenuCamera;
				Platform third = UnityEngine.Object.FindObjectsOfType<Platform>().Single(p => p.FloorNumber == 3);
				FriendScoreIndicator bob = markers[1];
				TestWorld.Wait(() => gameCamera.WorldToScreenPoint(third.transform.position).y < 80f);
				Assert.Equal("Hud", Menu);
				Assert.Equal(gameCamera.WorldToScreenPoint(third.transform.position).y, menuCamera.WorldToScreenPoint(bob.transform.position).y, 1);

				// A friend at floor 2 joins; the next round's stack holds the two lowest of the new list
				// (ann's own best is now this round's).
				SignUp(session, "dan", "d", floors, 2);
				TestWorld.Wait(() => Menu == "Rescue", 2000);
				c.Execute("wait 30");
				c.Click("No");
				c.Click("PlayAgain");
				c.Execute("wait 10");
				Assert.Equal(new[] { "2", "3" }, UnityEngine.Object.FindObjectsOfType<FriendScoreIndicator>().OrderBy(m => m.transform.position.y).Select(m => m.ScoreText.text));

				// eve passes ann: her last report comes at the next menu's first check, the second
				// finds no one, and the hints still follow her message.
				SignUp(session, "eve", "e", floors, 30);
				c.Load("Menu");
				c.Load("Menu");
				ticker = UnityEngine.Object.FindObjectsOfType<TickerMessage>().OrderBy(m => m.transform.localPosition.x)
					.Select(m => m.GetComponent<tk2dTextMesh>().text).ToArray();
				Assert.Equal(new[] { "eve beat your score with 30!" }, ticker.Take(1));
				Assert.Equal(9, ticker.Length);
			}
		}

		[Fact]
		public void ARoundPlayedOfflineReachesTheServerWhenPostgameConnects()
		{
			if (Sandbox.Run(this)) return;
			using (Start.Session session = StartMenu("ann", "secret"))
			{
				Start.Commands c = session.Commands;
				GameController game = PlayRound(c);
				// Landing on floor 25 earns the first floor award, as the player's controller registers it.
				IcyTowerAchievements.Instance.RegisterFloor(25);
				// Carried off the bottom by the tower: no rescue.
				TestWorld.Wait(() => Menu == "Rescue", 2000);
				c.Execute("wait 30");
				c.Click("No");
				Assert.Equal("Postgame", Menu);
				Connect connect = QuaravelManager.Instance.Connection;
				Assert.True(connect.Leaderboards.HasUnsyncedScores);
				Assert.True(connect.Achievements.HasUnsyncedAchievements);

				c.Click("Share On Quaravel");
				Assert.True(QuaravelManager.Instance.IsAuthorized);
				TestWorld.Wait(() => !connect.Leaderboards.HasUnsyncedScores && !connect.Achievements.HasUnsyncedAchievements);
				LeaderboardEntry best = TestWorld.Wait(QuaravelManager.Instance.GetScores(HighscoreCategory.SCORE, LeaderboardViewType.Alltime)).Single();
				Assert.Equal(QuaravelManager.Instance.UserInfo.UserId, best.User.UserId);
				Assert.Equal(game.Player.Score, best.Score);
				Assert.Equal(new[] { 22 }, TestWorld.Wait(connect.Backend.GetAchievements()));
			}
		}

		[Fact]
		public void AGameRunSendsItsEventsToAnalyticsAndItsRetentionToFlurry()
		{
			if (Sandbox.Run(this)) return;
			using (Start.Session session = StartMenu("ann", "secret"))
			{
				Start.Commands c = session.Commands;
				// The shop asks the engagement service for the connect reward; with no override it shows
				// the build's.
				c.Click("Token Balance");
				Assert.Equal(CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardConnect.ToString(), Text("Shop/Content/Pack Quaravel/Reward"));
				c.Click("Back");
				c.Click("Quaravel");
				c.Click("OK");

				// A cheat tool has raised the saved best floor in memory: the round's end reports it.
				PlayerStats stats = PlayerProfileRegistry.Instance.ActiveProfile.Stats;
				object best = stats.HighestFloor;
				typeof(SecureInt).GetField("_value", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(best, 999);
				stats.HighestFloor = (SecureInt)best;
				PlayRound(c);
				TestWorld.Wait(() => Menu == "Rescue", 2000);
				c.Execute("wait 30");
				c.Click("No");
				TestWorld.Wait(() => Uploaded("hacker") && Uploaded("gameover"));
				Assert.Equal("Highest Floor", Event("hacker").Parameters["variableName"]);
				Assert.Equal(5, Convert.ToInt32(Event("gameover").Parameters["floors"]));
				Assert.Equal("Verified", Event("pgsConnection").Parameters["pgsAccountType"].ToString());
				Assert.True(Uploaded("gameStarted"));
				FlurryAndroid.LoggedEvent retention = FlurryAndroid.LoggedEvents.Single(e => e.Name == "AbsoluteRetention");
				Assert.Equal("0", retention.Parameters["day"]);

				// The app going to the background ends the game's session, and coming back starts one.
				EngineHost.Pause(true);
				TestWorld.Wait(() => Uploaded("gameEnded"));
				EngineHost.Pause(false);
				TestWorld.Wait(() => SDK.Instance.UploadedEvents.Count(e => e.Name == "gameStarted") == 2);
			}
		}

		[Fact]
		public void ConnectDebugMenuOpensTheDebugUIWithItsPagesAndActions()
		{
			if (Sandbox.Run(this)) return;
			using (Start.Session session = StartMenu("ann", "secret"))
			{
				Start.Commands c = session.Commands;
				DebugUI ui = (DebugUI)Field(UnityEngine.Object.FindObjectOfType<ConnectDebugMenu>(), "_debugUI");
				Assert.False(ui.IsVisible);
				// "Debug Menu": the first IMGUI row at the top of the screen.
				c.Click(new Vector3(600f, Screen.height - 14f, 0f));
				Assert.True(ui.IsVisible);

				// Root rows below the header: a subtitle (100 units), then pages and actions (150 each).
				ClickDebugRow(c, 100f);
				Assert.Equal("Connect Information", Page(ui.MainMenu).Name);
				ClickDebugBack(c);
				Assert.Null(Page(ui.MainMenu));

				ClickDebugRow(c, 250f);
				Quaravel.DebugTools.Menu settings = Page(ui.MainMenu);
				Assert.Equal("Settings", settings.Name);
				ClickDebugRow(c, 0f);
				Assert.True(Connect.EnableDebugLogging);
				ClickDebugRow(c, 150f);
				Assert.Equal("Host Configuration", Page(settings).Name);
				ClickDebugRow(c, 150f);
				Assert.Equal(HostConfiguration.DevelopmentHost.Host, QuaravelManager.Instance.Connection.BackendApiHost.Host);
				ClickDebugRow(c, 0f);
				Assert.Equal(HostConfiguration.ProductionHost.Host, QuaravelManager.Instance.Connection.BackendApiHost.Host);
				ClickDebugBack(c);
				ClickDebugBack(c);

				ClickDebugRow(c, 400f);
				Assert.Equal("Delta DNA Information", Page(ui.MainMenu).Name);
				ClickDebugRow(c, 450f);
				Assert.True(SDK.Instance.Settings.DebugMode);
				ClickDebugBack(c);

				// Authorize is the last row: dragged up into view, it signs in with the credentials file,
				// and once more signs out.
				c.Execute("drag 600 150 600 450");
				float authorize = 850f - (1000f - (Screen.height / DebugScale - 200f));
				ClickDebugRow(c, authorize);
				Assert.True(QuaravelManager.Instance.IsAuthorized);
				ClickDebugRow(c, authorize);
				Assert.False(QuaravelManager.Instance.IsAuthorized);
				Assert.Equal("MainMenu", Menu);
			}
		}

		// Opens the shop and buys a pack that the store pays, while the server goes down before it can
		// verify it: the error popup shows, and "Later" closes it.
		static void BuyWhileTheServerGoesDown(Start.Session session, string pack)
		{
			Action<string, string> down = null;
			down = (data, signature) =>
			{
				GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= down;
				session.Server.Stop();
			};
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += down;
			session.Commands.Click("Token Balance");
			GoogleIAB.TestPayNextPurchase = true;
			session.Commands.Click(pack);
			Assert.NotNull(GameObject.Find("IAPErrorPopup(Clone)"));
			session.Commands.Click("Later");
			Assert.True(QuaravelManager.Instance.Connection.Payments.HasUnreconciledProducts);
		}

		// The next start of the game, on the same data folder (the working directory): the method runs
		// in a fresh copy of the assemblies, as a new process would.
		void Restart(string method)
		{
			Sandbox.Inside = false;
			try
			{
				Sandbox.Run(this, method);
			}
			finally
			{
				Sandbox.Inside = true;
			}
		}

		// A fresh data folder (the working directory too, where the credentials are read), the start
		// with its own server stand-in, the "Menu" scene loaded and the daily reward's popup closed.
		static Start.Session StartMenu(string login = null, string password = null)
		{
			TestWorld.Engine();
			if (login != null)
			{
				TestWorld.Credentials(login, password);
			}
			Start.Session session = new Start.Session(TestWorld.Data, null, TextWriter.Null);
			session.Commands.Load("Menu");
			session.Commands.Click("OK");
			return session;
		}

		// Play, through the instructions that a first-time player sees, then climb to floor 5,
		// where the tower starts to scroll (the level is the same for the same seed).
		static GameController PlayRound(Start.Commands c)
		{
			UnityEngine.Random.seed = 3;
			c.Click("Play");
			for (int i = 0; i < 4; i++)
			{
				c.Click("Next");
			}
			Assert.Equal("game", Application.loadedLevelName);
			GameController game = UnityEngine.Object.FindObjectOfType<GameController>();
			string[] moves = { "Space 10", "RightArrow+Space 20", "LeftArrow+Space 20", "Space 5", "RightArrow 30", "Space 30", "LeftArrow 30", "Space 30" };
			for (int i = 0; i < 40 && game.Player.LastFloor.Value < 5; i++)
			{
				string[] move = moves[i % moves.Length].Split(' ');
				c.Key(move[0], int.Parse(move[1]));
			}
			Assert.Equal(5, game.Player.LastFloor.Value);
			return game;
		}

		// DebugUI draws with IMGUI in units scaled to the screen (its longer side over 1536), rows
		// top-down below a header of 120 units: a click in the middle of the 150-unit row that starts
		// `top` units below the header, or on the header's back button.
		static float DebugScale
		{
			get { return Mathf.Max(Screen.width, Screen.height) / 1536f; }
		}

		static void ClickDebugRow(Start.Commands c, float top)
		{
			c.Click(new Vector3(600f, Screen.height - (120f + top + 75f) * DebugScale, 0f));
		}

		static void ClickDebugBack(Start.Commands c)
		{
			c.Click(new Vector3(100f, Screen.height - 60f * DebugScale, 0f));
		}

		// The page open over a debug menu page.
		static Quaravel.DebugTools.Menu Page(Quaravel.DebugTools.Menu menu)
		{
			return (Quaravel.DebugTools.Menu)Field(menu, "_subMenu");
		}

		static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		static string Menu
		{
			get { return MenuManager.Instance.ActiveMenuId; }
		}

		static int Tokens
		{
			get { return HardCurrencyManager.Instance.Amount; }
		}

		// The text of an active object, by its path from the root.
		static string Text(string path)
		{
			int slash = path.IndexOf('/');
			Transform t = GameObject.Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1));
			return t.GetComponent<tk2dTextMesh>().text;
		}

		// Another player: signs up on the server by its HTTP and submits a score to a board.
		static void SignUp(Start.Session session, string login, string password, string board, int score)
		{
			using (HttpClient http = new HttpClient())
			{
				string url = session.Server.BaseUrl;
				string grant = http.GetStringAsync(url + "/auth/token?grant_type=password&login=" + login + "&md5=" + password.MD5()).Result;
				string token = (string)JsonNode.Parse(grant)["access_token"];
				if (board != null)
				{
					string body = "{\"score\":{\"primary\":" + score + "}}";
					http.PostAsync(url + "/v2/resource/leaderboard/" + QuaravelManager.Instance.Connection.ClientId + "/" + board + "?access_token=" + token,
						new StringContent(body)).Result.EnsureSuccessStatusCode();
				}
			}
		}

		static SDK.RecordedEvent Event(string name)
		{
			return SDK.Instance.UploadedEvents.Last(e => e.Name == name);
		}

		static bool Uploaded(string name)
		{
			return SDK.Instance.UploadedEvents.Any(e => e.Name == name);
		}
	}
}
