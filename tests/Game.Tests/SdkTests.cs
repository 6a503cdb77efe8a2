/*
 * Exercises the online SDK end to end: sign-in, users, leaderboards, achievements, payment
 * receipts and analytics, each fact building a Connect for the production host through NewConnect.
 * Most facts sign in through SignIn, which writes credentials and installs a fresh
 * EditorAuthorization, then block on each async result with TestWorld.Wait. Restarts use
 * EngineHost.Quit and Reset plus PersistentStore.ClearCache, so stores are read back from
 * PlayerPrefs. Outages come from stopping the server, and uploaded analytics are read through
 * SDK.Instance.UploadedEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Quaravel;
using Quaravel.DeltaDNA;
using Quaravel.JSON;
using StandIn.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The online SDK's jobs, each through a Connect made as QuaravelManager makes it for the
	// build's server (Production in Resources/BuildVariables), against the server stand-in's HTTP.
	public class SdkTests
	{
		[Fact]
		public void ConnectStartsAndItsStoreSurvivesAReloadButNotTampering()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Connect connect = NewConnect();
			Assert.Equal("towergame-desktop", connect.ClientId);
			string id = "SoldeNo." + connect.ClientId;
			PersistentStore.GetInstance(id).Set("kept", 42);
			// This long is beyond what a double holds exactly, so reading back the exact digits
			// shows the store keeps long values whole.
			PersistentStore.GetInstance(id).Set("id", new JValue(9007199254740993L));

			EngineHost.Quit();
			EngineHost.Reset(TestWorld.Data);
			// ClearCache drops the in-memory stores, so GetInstance reads PlayerPrefs again.
			PersistentStore.ClearCache();
			Assert.Equal(42, PersistentStore.GetInstance(id).GetInt("kept"));
			Assert.Equal("9007199254740993", PersistentStore.GetInstance(id).GetString("id"));

			// The store is saved as base64 under Quaravel. plus its id. Flipping the low bit of
			// its last byte makes the whole store be rejected on load, losing kept.
			byte[] blob = Convert.FromBase64String(PlayerPrefs.GetString("Quaravel." + id));
			blob[blob.Length - 1] ^= 1;
			PlayerPrefs.SetString("Quaravel." + id, Convert.ToBase64String(blob));
			PersistentStore.ClearCache();
			Assert.False(PersistentStore.GetInstance(id).Has("kept"));
		}

		[Fact]
		public void SignInFromEditorCredentialsIsRestoredAtNextStart()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			TestWorld.Credentials("ann", "secret");
			Connect connect = NewConnect();
			Assert.Equal(AuthorizationResult.Granted, TestWorld.Wait(connect.Authorize()));
			UserInfo ann = LocalUser(connect);
			Assert.Equal("ann", ann.Nickname);

			EngineHost.Quit();
			EngineHost.Reset(TestWorld.Data);
			PersistentStore.ClearCache();
			// A new Connect after the restart is already authorized, as the same user, without
			// calling Authorize.
			connect = NewConnect();
			Assert.True(connect.IsAuthorized);
			Assert.Equal(ann.UserId, LocalUser(connect).UserId);

			connect.Deauthorize();
			Assert.False(connect.IsAuthorized);
			Assert.Null(LocalUser(connect));

			// A wrong password gives Denied and leaves the Connect signed out.
			Assert.Equal(AuthorizationResult.Denied, SignIn(connect, "ann", "wrong"));
			Assert.False(connect.IsAuthorized);

			// A refresh that fails, the server being down, discards the token.
			SignIn(connect, "ann");
			TestWorld.Server.Stop();
			Async refresh = connect.RefreshAccessToken();
			// With the server stopped, the refresh fails. The test waits only for completion, and
			// the token is gone afterwards.
			TestWorld.Wait(() => refresh.IsCompleted);
			Assert.False(connect.IsAuthorized);
		}

		[Fact]
		public void UsersAreReadByTokenByIdAndAsContacts()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			Connect connect = NewConnect();
			SignIn(connect, "bob");
			UserInfo bob = LocalUser(connect);
			connect.Deauthorize();
			SignIn(connect, "ann");
			// The cache is cleared so the following lookups go to the server instead of reusing
			// the first user's data.
			connect.Users.ClearUserCache();

			Assert.Equal("ann", LocalUser(connect).Nickname);
			Assert.Equal("bob", TestWorld.Wait(connect.Users.GetUser(bob.UserId).GetUserInfo()).Nickname);
			List<User> contacts = TestWorld.Wait(connect.Users.GetLocalUserContacts());
			// The second user's contacts hold only the first user, each resolved to a nickname by
			// its own request.
			Assert.Equal(new[] { "bob" }, contacts.Select(c => TestWorld.Wait(c.GetUserInfo()).Nickname));
		}

		[Fact]
		public void ScoresAreRankedInEveryViewAndOfflineScoresSyncAfterSignIn()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			Connect connect = NewConnect();
			Leaderboard board = connect.Leaderboards.GetLeaderboard("bestScore");
			SignIn(connect, "bob");
			UserInfo bob = LocalUser(connect);
			SubmitScoreResult result = TestWorld.Wait(board.SubmitScore(700));
			Assert.Equal(SubmitScoreResult.ResultStatus.Completed, result.Status);
			// The only score so far ranks 1 in the all-time view.
			Assert.Equal(1, result.Ranks.Single(r => r.View == LeaderboardViewType.Alltime).Rank);
			connect.Deauthorize();

			// Signed out, the score is not rejected but held as Pending and flagged as unsynced.
			Assert.Equal(SubmitScoreResult.ResultStatus.Pending, TestWorld.Wait(board.SubmitScore(500)).Status);
			Assert.True(connect.Leaderboards.HasUnsyncedScores);
			SignIn(connect, "ann");
			UserInfo ann = LocalUser(connect);
			// After the second sign-in the held 500 is sent as that user's score: every view lists
			// the first user's 700 at rank 1 and the 500 at rank 2.
			foreach (LeaderboardViewType view in Enum.GetValues(typeof(LeaderboardViewType)))
			{
				List<LeaderboardEntry> scores = TestWorld.Wait(board.GetScores(view));
				Assert.Equal(new[] { "1 " + bob.UserId + " 700", "2 " + ann.UserId + " 500" },
					scores.Select(e => e.Rank + " " + e.User.UserId + " " + e.Score));
			}
		}

		[Fact]
		public void AchievementsReachTheServerSignedInAndAfterSignIn()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			Connect connect = NewConnect();
			// Awarded before sign-in, the ids are queued, and signing in delivers them.
			connect.Achievements.AwardAchievement(new List<int> { 7, 8 });
			Assert.True(connect.Achievements.HasUnsyncedAchievements);
			SignIn(connect, "ann");
			Assert.Equal(new[] { 7, 8 }, AchievementsOnServer(connect, 2));

			connect.Achievements.AwardAchievement(9);
			// Once signed in, a single award reaches the server, which makes three.
			Assert.Equal(new[] { 7, 8, 9 }, AchievementsOnServer(connect, 3));
		}

		[Fact]
		public void GooglePurchasesAreVerifiedAndKeptForLaterWhenTheServerIsDown()
		{
			if (Sandbox.Run(this)) return;
			QuaravelStandInServer server = TestWorld.Online();
			Connect connect = NewConnect();
			SignIn(connect, "ann");
			UserInfo ann = LocalUser(connect);
			PaymentManager payments = connect.Payments;
			Assert.True(TestWorld.Wait(payments.IsPaymentsAvailable()));

			string purchase = Purchase("coins100", ann);
			Assert.Equal(ReceiptVerificationResult.Succeeded, Pay(connect, purchase, PurchaseSignature.Sign(purchase)));
			// The product id is changed while the signature still covers the original text, so
			// verification fails and a pgsHack event is uploaded.
			Assert.Equal(ReceiptVerificationResult.Failed, Pay(connect, purchase.Replace("coins100", "coins999"), PurchaseSignature.Sign(purchase)));
			TestWorld.Wait(() => Uploaded().Contains("pgsHack"));

			server.Stop();
			Assert.False(TestWorld.Wait(payments.IsPaymentsAvailable()));
			string later = Purchase("coins500", ann);
			// With the server stopped the receipt ends in Error, and the purchase is kept as one
			// unreconciled product.
			Assert.Equal(ReceiptVerificationResult.Error, Pay(connect, later, PurchaseSignature.Sign(later)));
			Assert.Equal(1, payments.NumberOfUnreconciledProducts);

			// A server that answers with no transaction: the retry is an error, and the purchase still kept.
			HttpListener empty = new HttpListener();
			// This listener takes the stopped server's address and answers one request with
			// verified true but an empty transaction list.
			empty.Prefixes.Add(server.BaseUrl + "/");
			empty.Start();
			empty.GetContextAsync().ContinueWith(c => c.Result.Response.Close(Encoding.UTF8.GetBytes("{\"verified\":true,\"transaction\":[]}"), false));
			Assert.Equal(ReceiptVerificationResult.Error, TestWorld.Wait(payments.ReconcileGoogleIAPProducts()).Single().Result);
			Assert.Equal(1, payments.NumberOfUnreconciledProducts);
			// It is closed before server.Start so that the address prefix is free to bind again.
			empty.Close();

			server.Start();
			ReconcileGoogleIAPProductAttempt attempt = TestWorld.Wait(payments.ReconcileGoogleIAPProducts()).Single();
			// The retry sends the very purchase text stored earlier, and its success empties the
			// queue.
			Assert.Equal(later, attempt.JSONData);
			Assert.Equal(ReceiptVerificationResult.Succeeded, attempt.Result);
			Assert.False(payments.HasUnreconciledProducts);
		}

		[Fact]
		public void GameAndSdkEventsReachAnalyticsAndEngagementAnswers()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Online();
			Connect connect = NewConnect();
			SignIn(connect, "ann");
			connect.Analytics.SendGameEvent("floorReached", new Dictionary<string, object> { { "floor", 12 } });
			connect.Achievements.AwardAchievement(3);
			string purchase = Purchase("coins100", LocalUser(connect));
			Pay(connect, purchase, PurchaseSignature.Sign(purchase));
			Assert.NotNull(TestWorld.Wait(connect.Analytics.RequestGameEngagement("connectReward")));

			string[] expected = { "gameStarted", "pgsConnection", "floorReached", "pgsAchievementAwarded", "transaction" };
			// Uploads arrive asynchronously, so the test waits until every expected name is
			// present, the SDK's own events as well as the game's.
			TestWorld.Wait(() => expected.All(Uploaded().Contains));
			SDK.RecordedEvent floor = SDK.Instance.UploadedEvents.Single(e => e.Name == "floorReached");
			Assert.Equal(12, floor.Parameters["floor"]);
		}

		static Connect NewConnect(Connect.Options options = Connect.Options.None)
		{
			return new Connect(HostConfiguration.ProductionHost, options);
		}

		// Signs in with the editor's service, reading the credentials file anew.
		static AuthorizationResult SignIn(Connect connect, string login, string password = "secret")
		{
			TestWorld.Credentials(login, password);
			connect.AuthorizationService = new EditorAuthorization(connect.BackendApiHost, connect.ClientId);
			return TestWorld.Wait(connect.Authorize());
		}

		static UserInfo LocalUser(Connect connect)
		{
			User user = TestWorld.Wait(connect.Users.GetLocalUser());
			// Signed out there is no local user, so null is returned without asking for user info.
			return user == null ? null : TestWorld.Wait(user.GetUserInfo());
		}

		// The signed-in user's achievements that the server holds, asked until there are count.
		static List<int> AchievementsOnServer(Connect connect, int count)
		{
			List<int> ids = null;
			// Polls the server until it holds at least count ids, then sorts them so the server's
			// order is not relied on.
			TestWorld.Wait(() => (ids = TestWorld.Wait(connect.Backend.GetAchievements())).Count >= count);
			return ids.OrderBy(a => a).ToList();
		}

		// Purchase data as the billing stand-in writes it, with the game's developer payload.
		static string Purchase(string product, UserInfo buyer)
		{
			// A new orderId on each call makes every purchase a distinct order, and the developer
			// payload ties it to the buyer.
			return new JsonObject
			{
				["orderId"] = "GPA." + Guid.NewGuid().ToString("N"),
				["productId"] = product,
				["purchaseState"] = 0,
				["developerPayload"] = buyer.GoogleDeveloperPayload()
			}.ToJsonString();
		}

		static ReceiptVerificationResult Pay(Connect connect, string purchase, string signature)
		{
			return TestWorld.Wait(connect.Payments.ProcessGoogleIAPReceipt(purchase, signature, "3", 0.99f, "EUR", false));
		}

		static List<string> Uploaded()
		{
			return SDK.Instance.UploadedEvents.Select(e => e.Name).ToList();
		}
	}
}
