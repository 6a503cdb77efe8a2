using System;
using System.Collections.Generic;
using System.Linq;
using EVDAFEN;
using Quaravel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game's services, data and gameplay classes (002_EVDAFEN), each as the game joins them.
	public class GameServicesTests
	{
		[Fact]
		public void LevelGeneratorBuildsPlatformsAndRecyclesThemAsTheTowerRises()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Start.Assets.Register();
			// As GameController builds it, and updates it with the camera's view (480 px high).
			LevelGenerator level = new LevelGenerator(Start.Assets.FloorSprites, Start.Assets.SignFont);
			level.UpdateToHeight(480, 0);
			Platform ground = level.GetPlatformBelowHeight(0);
			Assert.Equal(640f, ground.GetEndPosition().x - ground.GetStartPosition().x);
			Assert.NotNull(level.GetPlatformBelowHeight(9 * 80));

			for (int bottom = 40; bottom <= 8000; bottom += 40)
			{
				level.UpdateToHeight(bottom + 480, bottom);
				EngineHost.Frame();
			}
			Assert.Null(level.GetPlatformBelowHeight(99 * 80));
			Platform hundred = level.GetPlatformBelowHeight(100 * 80);
			Assert.Equal(100, hundred.FloorNumber);
			Assert.Equal(Converter.PixelToWorld(8000f), hundred.transform.position.y, 4);
			tk2dTextMesh sign = hundred.GetComponentInChildren<tk2dTextMesh>();
			Assert.Equal("100", sign.text);
			Assert.True(sign.GetComponent<Renderer>().enabled);
			Assert.Contains(hundred.GetComponentsInChildren<tk2dSprite>(), s => s.spriteId == 4 * 1 + 3);
			Assert.False(level.GetPlatformBelowHeight(101 * 80).GetComponentInChildren<tk2dTextMesh>().GetComponent<Renderer>().enabled);

			// 110 floors of 12 tiles or more were built from 16 platforms and a few hundred tiles.
			Assert.Equal(16, UnityEngine.Object.FindObjectsOfType<Platform>().Length);
			Assert.InRange(UnityEngine.Object.FindObjectsOfType<tk2dSprite>().Length, 196, 300);
		}

		[Fact]
		public void ShopPurchaseFailsUnpaidAndAPaidOneIsVerifiedByTheServer()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			TestWorld.Credentials("ann", "secret");
			Connect connect = QuaravelManager.Instance.Connection;
			Assert.Equal(AuthorizationResult.Granted, TestWorld.Wait(connect.Authorize()));
			string payload = TestWorld.Wait(TestWorld.Wait(connect.Users.GetLocalUser()).GetUserInfo()).GoogleDeveloperPayload();
			Async started = Services.Initialize();
			TestWorld.Wait(() => started.IsCompleted);
			IInAppPurchasingService store = Services.GetService<IInAppPurchasingService>();
			IcyTowerClassicProduct pack = IcyTowerClassicProduct.TokenPackSmall;
			Assert.Equal("$0.99", pack.Price);
			Assert.True(TestWorld.Wait(connect.Payments.IsPaymentsAvailable()));

			Assert.Equal(InAppPurchaseState.Failed, TestWorld.Wait(store.Purchase(pack.SKU, payload)).State);

			GoogleIAB.TestPayNextPurchase = true;
			InAppPurchaseResult paid = TestWorld.Wait(store.Purchase(pack.SKU, payload));
			Assert.Equal(InAppPurchaseState.Succeeded, paid.State);
			Assert.Empty(store.GetOwnedProducts());
			ReceiptVerificationResult verified = TestWorld.Wait(connect.Payments.ProcessGoogleIAPReceipt(paid.JSONData, paid.Signature, paid.GoogleBillingVersion, paid.Price, paid.CurrencyCode, false));
			Assert.Equal(ReceiptVerificationResult.Succeeded, verified);
			store.SetProductVerificationStatus(paid, true);
			Assert.Equal(new[] { pack.SKU }, store.GetOwnedProducts());
			store.Consume(pack.SKU);
			Assert.Empty(store.GetOwnedProducts());
		}

		[Fact]
		public void ProfileSavedOnPauseIsLoadedByANewRegistry()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			PlayerProfile profile = PlayerProfileRegistry.Instance.ActiveProfile;
			profile.PreferredControlMethod = PlayerProfile.ControlMethod.Tilt;
			profile.LifetimeRescuesTaken = 4;
			profile.Stats.HighestFloor = 321;
			profile.Stats.RegisterSpeedupRecord(1, 75);
			EngineHost.Pause(true);

			EngineHost.Quit();
			EngineHost.Reset(TestWorld.Data);
			PersistentStore.ClearCache();
			PlayerProfile loaded = ((PlayerProfileRegistry)Activator.CreateInstance(typeof(PlayerProfileRegistry), true)).ActiveProfile;
			Assert.Equal(PlayerProfile.ControlMethod.Tilt, loaded.PreferredControlMethod);
			Assert.Equal(4, loaded.LifetimeRescuesTaken);
			Assert.Equal(321, loaded.Stats.HighestFloor.Value);
			Assert.Equal(75, loaded.Stats.GetSpeedupRecord(1));
		}

		[Fact]
		public void SubmittedRoundsAreKeptInTheLocalBoardsAndQueuedOnline()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			int[] scores = { 50, 120, 7, 300, 90, 15, 250, 60, 8, 1000, 33 };
			for (int i = 0; i < scores.Length; i++)
			{
				ItcHighscores.Instance.SubmitRound(scores[i] / 10, scores[i], i);
			}

			LocalLeaderboardsService local = ItcHighscores.Instance.LocalBoard;
			List<EVDAFEN.LeaderboardManager.LeaderboardEntry> best = local.GetScoresSync(HighscoreCategory.SCORE.LeaderboardId, 20, 0, 0);
			Assert.Equal(scores.OrderByDescending(s => s).Take(10), best.Select(e => e.Score));
			Assert.Equal(100, local.GetScoresSync(HighscoreCategory.FLOOR.LeaderboardId, 1, 0, 0)[0].Score);
			Assert.Equal(10, local.GetScoresSync(HighscoreCategory.COMBO.LeaderboardId, 1, 0, 0)[0].Score);
			Assert.False(ItcHighscores.Instance.WouldBeHighscore(HighscoreCategory.SCORE.LeaderboardId, 1000));
			Assert.True(ItcHighscores.Instance.WouldBeHighscore(HighscoreCategory.SCORE.LeaderboardId, 1001));
			// Not signed in: the online board keeps them for later.
			TestWorld.Wait(() => QuaravelManager.Instance.Connection.Leaderboards.HasUnsyncedScores);
		}
	}
}
