using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using EVDAFEN;
using Quaravel;
using Quaravel.DeltaDNA;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The framework's jobs and the game's services (purchases, Facebook scores, ads, local boards,
	// cross-promotion, live settings) through the game's own callers, as the start runs them.
	public class GamePathTests
	{
		// The start on a fresh data folder, with its own server stand-in.
		static Start.Session Launch()
		{
			TestWorld.Engine();
			Start.Session session = new Start.Session(TestWorld.Data, null, TextWriter.Null);
			Sandbox.Finished += session.Dispose;
			return session;
		}

		// The "Menu" scene, with the daily friend-boost popup closed.
		static void ShowMenu(Start.Session session)
		{
			session.Commands.Load("Menu");
			if (GameObject.Find("FriendBoostPopup(Clone)") != null)
			{
				session.Commands.Click("OK");
			}
		}

		// A round without luck: the editor's fly key (F) lifts the player some floors, the clock
		// starts the tower, which leaves the player behind; the Rescue countdown runs out.
		static GameController PlayRound(Start.Session session, int flyFrames)
		{
			TestWorld.Wait(() => MenuManager.Instance.ActiveMenuId == "Hud");
			session.Commands.Key("F", flyFrames);
			TestWorld.Wait(() => MenuManager.Instance.ActiveMenuId == "Postgame", 1500);
			EngineHost.Frames(Start.Commands.SettleFrames);
			return UnityEngine.Object.FindObjectOfType<GameController>();
		}

		// The singleton made anew, as in the next process.
		static void NextStart<T>()
		{
			typeof(T).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		// Answers every request with the body (the promo image).
		static void Serve(HttpListener listener, byte[] body)
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = listener.GetContext();
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
			{
			}
		}

		static bool Analysed(string name)
		{
			return SDK.Instance.PendingEvents.Concat(SDK.Instance.UploadedEvents).Any(e => e.Name == name);
		}

		[Fact]
		public void RemoveAdsFromItsReminderFailsUnpaidAndKeepsTheScreen()
		{
			if (Sandbox.Run(this)) return;
			Start.Session session = Launch();
			ShowMenu(session);
			// No code routes to the reminder: shown as its opener would, with a close callback.
			bool closed = false;
			MenuRemoveAdsReminder.CloseCallback = () => closed = true;
			MenuManager.Instance.GotoMenu("RemoveAdsReminder");
			EngineHost.Frames(Start.Commands.SettleFrames);

			// The store loader spins while the framework's store answers: unpaid, after 1.5 s.
			session.Commands.Click("Remove Ads");
			Assert.NotNull(GameObject.Find("StoreLoader(Clone)"));
			Assert.True(Analysed("RemoveAdsTry"));
			TestWorld.Wait(() => GameObject.Find("StoreLoader(Clone)") == null, 100);
			Assert.False(ItcPurchases.Instance.GetOwnsProduct(ItcPurchases.SKUs.AdBlock));
			Assert.False(PurchaseManager.Instance.HasPurchasedAnything());
			Assert.False(closed);
			Assert.False(Analysed("RemoveAdsSuccess"));

			session.Commands.Click("Close");
			Assert.True(closed);
		}

		[Fact]
		public void FacebookScoresListTheFakeFriendsAndAuthorizationFails()
		{
			if (Sandbox.Run(this)) return;
			Start.Session session = Launch();
			ShowMenu(session);
			// No screen calls these two; they run on the menu as their callers would have them.
			FacebookScoresManager scores = FacebookScoresManager.Instance;
			Assert.Equal(new[] { "Wild Wendy", "Rave Girl", "Disco Dave", "Jungle Jane", "Harold" }, scores.EntriesByScore.Select(e => e.FullName));
			Assert.Equal("Harold", scores.MyEntry.FullName);
			Assert.All(scores.AllEntries, e => Assert.NotNull(e.ProfilePicture));

			FacebookAuthorizationFlow.AuthorizationResponse? response = null;
			FacebookAuthorizationFlow.Authorize(r => response = r);
			Assert.Equal(FacebookAuthorizationFlow.AuthorizationResponse.NotAuthorized, response);
			Assert.False(FacebookAuthorizationFlow.IsAuthorizing);
			scores.SubmitScore(1000);
			Assert.Equal(0, scores.MyEntry.Score);
			Assert.Equal(5, scores.AllEntries.Count);
		}

		[Fact]
		public void PlayedRoundsFillTheLocalBoardThatTheHighscoreScreenShows()
		{
			if (Sandbox.Run(this)) return;
			Start.Session session = Launch();
			UnityEngine.Random.seed = 1;
			ShowMenu(session);
			session.Commands.Load("game");
			GameController game = PlayRound(session, 100);
			int first = game.Player.Score;
			int floors = game.Player.LastFloor.Value;
			Assert.True(GameController.IsHighscore);
			session.Commands.Click("PlayAgain");
			int second = PlayRound(session, 60).Player.Score;
			Assert.False(GameController.IsHighscore);
			Assert.InRange(second, 1, first - 1);
			LocalLeaderboardsService board = ItcHighscores.Instance.LocalBoard;
			Assert.Equal(new[] { first, second }, board.GetScoresSync(HighscoreCategory.SCORE.LeaderboardId, 10, 0, 0).Select(e => e.Score));

			// Back on the menu, not signed in: the Highscore screen shows the local best (floors first).
			session.Commands.Click("Menu");
			session.Commands.Click("Highscore");
			Assert.Equal("Highscore", MenuManager.Instance.ActiveMenuId);
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>(), t => t.gameObject.activeInHierarchy && t.text == floors.ToString());
		}

		[Fact]
		public void CrossPromotionButtonShowsTheWeightedPickOfTheCachedPromos()
		{
			if (Sandbox.Run(this)) return;
			Start.Session session = Launch();
			ShowMenu(session);
			Assert.Null(GameObject.Find("More Games"));

			// A promo list cached where the manager caches it; the promo's image on a loopback server.
			byte[] png = new Texture2D(4, 2).EncodeToPNG();
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			HttpListener images = new HttpListener();
			images.Prefixes.Add(url);
			images.Start();
			Sandbox.Finished += images.Close;
			System.Threading.Tasks.Task.Run(() => Serve(images, png));
			// A device five hours behind UTC: in its local time, a promo that ended an hour ago is on.
			string zone = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
			TimeZoneInfo.ClearCachedData();
			Sandbox.Finished += () => { Environment.SetEnvironmentVariable("TZ", zone); TimeZoneInfo.ClearCachedData(); };
			long anHourAgo = (long)(DateTime.UtcNow.AddHours(-1) - DateTimeExtensions.UnixEpoch).TotalSeconds;
			qualeVex.Storage.persistent.Set("crosspromo", "[{\"id\":\"never\",\"text\":\"Never\",\"weight\":0},"
				+ "{\"id\":\"tower\",\"text\":\"Tower Two\",\"linkUrl\":\"http://example.com/tower\",\"imageUrl\":\"" + url + "tower.png\",\"weight\":1},"
				+ "{\"id\":\"old\",\"text\":\"Old\",\"imageUrl\":\"" + url + "old.png\",\"endTime\":" + anHourAgo + ",\"weight\":5}]");

			// The next start fetches the promos' images and caches them and the promos still on; the
			// one after, offline, shows the weighted pick (zero weight and expired out) with the
			// cached image.
			NextStart<CrossPromotionManager>();
			ShowMenu(session);
			Assert.True(File.Exists(Path.Combine(TestWorld.Data, "crosspromo-tower.png")));
			Assert.DoesNotContain("Old", qualeVex.Storage.persistent.GetString("crosspromo"));
			images.Close();
			NextStart<CrossPromotionManager>();
			UnityEngine.Random.seed = 1;
			ShowMenu(session);
			CrossPromotionButton button = GameObject.Find("More Games").GetComponent<CrossPromotionButton>();
			Assert.Equal("Tower Two", button.ButtonText.text);
			Assert.Equal(4, button.Icon.material.mainTexture.width);
			session.Commands.Click("Button");
			Assert.Contains(SDK.Instance.PendingEvents.Concat(SDK.Instance.UploadedEvents), e => e.Name == "EVDAFENMoreGames" && (string)e.Parameters["game"] == "tower");
		}

		[Fact]
		public void LiveSettingsStartFromTheirDefaultsAndTimeTheRescue()
		{
			if (Sandbox.Run(this)) return;
			Start.Session session = Launch();
			// Settings stored by an earlier run: live settings are off, so the start wipes them.
			PersistentStore.GetInstance("LiveSettings").Set("liveSettings", "{\"rescue_timer\":9,\"max_rescues\":3}");
			UnityEngine.Random.seed = 1;
			ShowMenu(session);
			Assert.Equal(string.Empty, PersistentStore.GetInstance("LiveSettings").GetString("liveSettings"));
			Assert.Equal(4f, LiveSettings.Instance.RescueTimer);
			Assert.Equal(1, LiveSettings.Instance.MaxRescues);
			Assert.Null(ABTestManager.Instance.CohortKey);

			session.Commands.Load("game");
			TestWorld.Wait(() => MenuManager.Instance.ActiveMenuId == "Hud");
			session.Commands.Key("F", 60);
			// The countdown after the fall runs the default 4 s, not the stored 9.
			MenuRescue rescue = null;
			TestWorld.Wait(() => (rescue = UnityEngine.Object.FindObjectOfType<MenuRescue>()) != null, 1500);
			TestWorld.Wait(() => rescue.ClockText.text == "4", 2);
			int frames = 0;
			for (; MenuManager.Instance.ActiveMenuId != "Postgame" && frames < 500; frames++)
			{
				EngineHost.Frame();
			}
			Assert.InRange(frames, 190, 205);
		}
	}
}
