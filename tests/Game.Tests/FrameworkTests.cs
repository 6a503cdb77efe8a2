/*
 * Exercises the game framework's storage, texts, JSON, purchases, metrics, ads, leaderboards,
 * stats, dialogs, URL helpers, versions and branding, with every fact starting through Sandbox.Run
 * and most building the engine with TestWorld.Engine. Persistence is checked by a simulated second
 * start. Restart quits the engine, resets it on TestWorld.Data, then clears private statics by
 * reflection so the next access rebuilds them from PlayerPrefs. Reload clears only the storage and
 * its event handlers, while the engine keeps running. Timed work advances only when
 * EngineHost.Frames runs, and log checks read Console.Out until Sandbox.Finished restores it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using EVDAFEN;
using EVDAFEN.JSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The framework's jobs (001_EVDAFEN), each through its own code as the game calls it.
	public class FrameworkTests
	{
		// A second start on the same data: the engine quits (saving PlayerPrefs) and starts again, and
		// the framework's statics (and the singletons named here) are built anew, as in a new process.
		static void Restart(params Type[] singletons)
		{
			EngineHost.Quit();
			EngineHost.Reset(TestWorld.Data);
			Reload();
			foreach (Type type in singletons)
			{
				// Each named singleton loses its private static _instance, so its next Instance
				// access constructs a fresh object that has to load from PlayerPrefs instead of
				// keeping values in memory.
				Forget(type, "_instance");
			}
		}

		// The framework's storage read again from PlayerPrefs; the old one hears no more events.
		static void Reload()
		{
			// The pause, resume and quit events are cleared together with _storage, so a later
			// EngineHost.Pause or Quit cannot reach handlers that belong to the discarded storage.
			foreach (string field in new string[] { "_storage", "ApplicationPausedOrResumed", "ApplicationPaused", "ApplicationResumed", "ApplicationQuit" })
			{
				Forget(typeof(qualeVex), field);
			}
		}

		static void Forget(Type type, string field)
		{
			// Only private static fields are found. If the name is missing, GetField returns null
			// and SetValue throws NullReferenceException, so a renamed field fails the test
			// instead of leaving stale state behind.
			type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		// What the stand-ins write to the log from here on.
		static StringWriter CaptureLog()
		{
			StringWriter log = new StringWriter();
			// The current writer is kept before redirecting, and the Finished handler puts it
			// back, so output from later tests does not land in this StringWriter.
			TextWriter previous = Console.Out;
			Console.SetOut(log);
			Sandbox.Finished += () => Console.SetOut(previous);
			return log;
		}

		[Fact]
		public void StorageKeepsValuesSavedOnPauseAndQuitAndDropsTamperedOnes()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Assert.NotNull(qualeVex.Instance);
			qualeVex.Storage.persistent.Set("best", 42);
			// A value holding JSON quotes and a pipe checks that stored strings come back
			// unchanged, whatever separators the saved form uses.
			qualeVex.Storage.persistent.Set("promo", "[{\"name\":\"a|b\"}]");
			// Temporary storage does not outlive the run: after Restart its key is gone, while
			// both persistent keys are back.
			qualeVex.Storage.temporary.Set("session", 1);
			Restart();
			Assert.Equal(42, qualeVex.Storage.persistent.GetInt("best"));
			Assert.Equal("[{\"name\":\"a|b\"}]", qualeVex.Storage.persistent.GetString("promo"));
			Assert.False(qualeVex.Storage.temporary.Has("session"));

			Assert.NotNull(qualeVex.Instance);
			qualeVex.Storage.persistent.Set("name", "Harold");
			// Here pausing is the save point: the storage is rebuilt without any quit and still
			// finds the name.
			EngineHost.Pause(true);
			Reload();
			Assert.Equal("Harold", qualeVex.Storage.persistent.GetString("name"));

			// The saved text for key best contains |42. Changing it to |4200 makes the reload drop
			// that one key, while the untouched name entry is still read.
			string saved = PlayerPrefs.GetString("fps_qualeVexPersistent_best");
			PlayerPrefs.SetString("fps_qualeVexPersistent_best", saved.Replace("|42", "|4200"));
			Reload();
			Assert.False(qualeVex.Storage.persistent.Has("best"));
			Assert.Equal("Harold", qualeVex.Storage.persistent.GetString("name"));
		}

		[Fact]
		public void LanguageManagerGivesTextsByIdWithFallbackAndMarksMissingOnes()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			LanguageManager lang = LanguageManager.Instance;
			Assert.Equal("en", lang.PrimaryLanguageId);
			Assert.Equal("Yes", lang.GetText("gn.yes"));
			Assert.Equal("Cancel", lang.GetText("ufGenericBtnCancel"));
			// Extra arguments fill the text's placeholders in order, so 3 and 4 give 3m 4s.
			Assert.Equal("3m 4s", lang.GetText("gn.timespan.ms", 3, 4));
			// An unknown id is not an error; it comes back wrapped in three asterisks on each
			// side.
			Assert.Equal("***no.such.text***", lang.GetText("no.such.text"));

			// fr has no language file, so HasFileForPrimaryLanguage is false, yet gn.no still
			// resolves to the English No through the fallback.
			lang.SetPrimaryLanguage("fr");
			Assert.False(lang.HasFileForPrimaryLanguage);
			Assert.Equal("No", lang.GetText("gn.no"));
		}

		[Fact]
		public void JsonDecodesEncodesAndRoundTripsAProfile()
		{
			if (Sandbox.Run(this)) return;
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture writes decimals with a comma. Running under it checks that 2.5 and
			// -150 are parsed and encoded with a dot regardless of the current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Sandbox.Finished += () => CultureInfo.CurrentCulture = culture;

			JValue json = ("{ \"name\": \"Ha\\\"rold\\u00e9\", \"score\": 123456789, \"ratio\": -1.5e2, \"avg\": 2.5,"
				+ " \"ok\": true, \"none\": null, \"list\": [1, \"x\", []], \"empty\": {} }").DecodeJSON();
			Assert.Equal("Ha\"roldé", (string)json["name"]);
			Assert.Equal(123456789, (int)json["score"]);
			Assert.Equal(-150.0, (double)json["ratio"]);
			Assert.True((bool)json["ok"]);
			// An absent key reads as a null value instead of throwing, just as an explicit null
			// does.
			Assert.True(json["none"].IsNull && json["missing"].IsNull);
			Assert.Equal(3, json["list"].AsList.Count);
			// The compact form drops all whitespace, keeps é unescaped while escaping the quote
			// again, and prints -1.5e2 as -150.
			string compact = "{\"name\":\"Ha\\\"roldé\",\"score\":123456789,\"ratio\":-150,\"avg\":2.5,\"ok\":true,\"none\":null,\"list\":[1,\"x\",[]],\"empty\":{}}";
			Assert.Equal(compact, json.Encode());
			// Verbose output, decoded and encoded compactly again, must give the same text, so
			// nothing is lost through the verbose form.
			Assert.Equal(compact, JValue.Decode(json.Encode(JValue.EncodeMode.Verbose)).Encode());

			// The profile as PlayerProfileRegistry saves and loads it.
			PlayerProfile profile = new PlayerProfile();
			profile.PreferredControlMethod = PlayerProfile.ControlMethod.Swapped;
			profile.IsReplayRecordingEnabled = false;
			profile.LifetimeRescuesTaken = 3;
			profile.Stats.HighestScore = 123456789;
			profile.Stats.TimeSpentPlaying = TimeSpan.FromSeconds(4321.7);
			profile.Stats.AverageComboLength = 2.25f;
			// Two combos of quality 3 should make GetComboCountOfQuality(3) read 2 after loading.
			profile.Stats.RegisterComboWithQuality(3);
			profile.Stats.RegisterComboWithQuality(3);
			JValue saved = JValue.EmptyObject;
			// One Serialize method both writes and reads, and the SimpleJSerializer's mode picks
			// the direction, so field names match both ways.
			profile.Serialize(new SimpleJSerializer(saved, SimpleJSerializer.SerializationMode.SerializeToJSON));
			PlayerProfile loaded = new PlayerProfile();
			// Loading goes through the verbose text, not the in-memory object, so every value must
			// survive encoding. For example, 4321.7 seconds must come back as an equal TimeSpan.
			loaded.Serialize(new SimpleJSerializer(JValue.Decode(saved.Encode(JValue.EncodeMode.Verbose)), SimpleJSerializer.SerializationMode.SerializeFromJSON));
			Assert.Equal(PlayerProfile.ControlMethod.Swapped, loaded.PreferredControlMethod);
			Assert.False(loaded.IsReplayRecordingEnabled);
			Assert.Equal(3, loaded.LifetimeRescuesTaken);
			// HighestScore is assigned from an int but read back through .Value.
			Assert.Equal(123456789, loaded.Stats.HighestScore.Value);
			Assert.Equal(TimeSpan.FromSeconds(4321.7), loaded.Stats.TimeSpentPlaying);
			Assert.Equal(2.25f, loaded.Stats.AverageComboLength);
			Assert.Equal(2, loaded.Stats.GetComboCountOfQuality(3));

			// Dates and lists, as the cross-promotion and Facebook score caches keep them.
			DateTime when = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
			List<string> names = new List<string> { "a", "b" };
			JValue cache = JValue.EmptyObject;
			// Serialize calls chain, each returning the serializer, and take ref arguments. The
			// same call shape therefore writes in one mode and fills variables in the other.
			new SimpleJSerializer(cache, SimpleJSerializer.SerializationMode.SerializeToJSON).Serialize("when", ref when).Serialize("names", ref names);
			// The targets start as MinValue and null, so the asserts show that loading replaced
			// them; the UTC DateTime must come back equal.
			DateTime whenLoaded = DateTime.MinValue;
			List<string> namesLoaded = null;
			new SimpleJSerializer(JValue.Decode(cache.Encode()), SimpleJSerializer.SerializationMode.SerializeFromJSON).Serialize("when", ref whenLoaded).Serialize("names", ref namesLoaded);
			Assert.Equal(when, whenLoaded);
			Assert.Equal(names, namesLoaded);
		}

		[Fact]
		public void PurchaseFailsUnpaidAndHistoryFollowsTheStore()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			// The framework's store, as the game's remove-ads purchase calls it: it fails after 1.5 s.
			string failed = null;
			// cancelled starts true, so the assert below proves the handler reported a failure
			// that was not a cancellation.
			bool cancelled = true;
			PurchaseManager.Instance.PurchaseFailed += (c, sku, reason) => { cancelled = c; failed = sku; };
			PurchaseManager.Instance.Purchase(ItcPurchases.SKUs.AdBlock, 1);
			// After 70 frames the failure has not yet fired; 10 more frames pass its delay. The
			// event comes from frame updates, not from Purchase itself.
			EngineHost.Frames(70);
			Assert.Null(failed);
			EngineHost.Frames(10);
			Assert.Equal(ItcPurchases.SKUs.AdBlock, failed);
			Assert.False(cancelled);
			Assert.False(PurchaseManager.Instance.HasPurchasedAnything());

			// The Google Play store that the game's Services builds: unpaid fails; a purchase that the
			// test pays is in the history, counted once through a restore, and goes when consumed.
			GooglePlayPurchaseManager store = new GooglePlayPurchaseManager();
			IInAppPurchasingService service = store;
			// Both SKUs are registered at Initialize, and the second is never bought, which gives
			// a negative check after the restore.
			string sku1 = IcyTowerClassicProduct.TokenPackSmall.SKU;
			string sku2 = IcyTowerClassicProduct.TokenPackLarge.SKU;
			store.Initialize(new string[] { sku1, sku2 });
			store.PurchaseFailed += (c, sku, reason) => failed = sku;
			// Result gives the purchase's outcome: unpaid, it is Failed and PurchaseFailed reports
			// its SKU.
			Assert.Equal(InAppPurchaseState.Failed, service.Purchase(sku1, string.Empty).Result.State);
			Assert.Equal(sku1, failed);
			Assert.False(store.HasPurchased(sku1));

			// The flag makes the billing layer pay for the next purchase, so the following one
			// succeeds.
			GoogleIAB.TestPayNextPurchase = true;
			Assert.Equal(InAppPurchaseState.Succeeded, service.Purchase(sku1, string.Empty).Result.State);
			store.RestorePurchases();
			// Calling RestorePurchases after a success still leaves quantity 1, so a purchase
			// already in the history is not added again.
			Assert.Equal(1, store.GetPurchaseItem(sku1).quantity);
			Assert.False(store.HasPurchased(sku2));
			// Consuming the only owned SKU leaves the history empty.
			service.Consume(sku1);
			Assert.False(store.HasPurchasedAnything());
		}

		[Fact]
		public void MetricsReachFlurryOnceServicesInitialiseThem()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			// Logged before Services.Initialize, this event is not dropped; it is delivered first
			// once delivery starts.
			MetricsManager.Instance.LogEvent("early");
			Services.Initialize();
			AbsoluteRetention.TryMeasure();
			// Nothing is delivered synchronously; both events wait for frames.
			Assert.Empty(FlurryAndroid.LoggedEvents);

			EngineHost.Frames(60);
			Assert.Equal(new[] { "early", "AbsoluteRetention" }, FlurryAndroid.LoggedEvents.ConvertAll(e => e.Name));
			// day is 0 on the install day, and install_version is the build's version without its
			// fourth part.
			Assert.Equal("0", FlurryAndroid.LoggedEvents[1].Parameters["day"]);
			Assert.Equal(BuildVersion.Version.ToString(false), FlurryAndroid.LoggedEvents[1].Parameters["install_version"]);
			MetricsManager.Instance.BeginTimedEvent("round");
			// BeginTimedEvent arrives as the third event, marked timed, with no further frames
			// needed.
			Assert.True(FlurryAndroid.LoggedEvents[2].IsTimed);
		}

		[Fact]
		public void AdsNeverFillCountTheirCallsAndStopWhenDisabled()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			// The game's ad service, started as Services and CommonInitialization start it.
			Services.Initialize();
			// The cast shows that the registered interstitial service is the game's own ad
			// manager.
			IcyTowerAdManager ads = (IcyTowerAdManager)Services.GetService<IInterstitialAdsService>();
			ads.InitInterstitialAdsService();
			Assert.False(ads.HasPreparedAd(IcyTowerAdManager.InterstitialMenu, AdManager.AdType.Fullscreen));
			Assert.False(ads.HasPreparedAd(IcyTowerAdManager.InterstitialMenu, AdManager.AdType.Banner));
			int closed = 0;
			// With nothing prepared the call returns false but still runs the close callback once,
			// so callers resume the same way whether or not an ad showed; closed goes from 0 to 1.
			Assert.False(ads.ShowAdEveryXTimes(1, 2, IcyTowerAdManager.InterstitialMenu, AdManager.AdType.Fullscreen, 0, () => closed++));
			Assert.Equal(1, closed);

			// Chartboost in the editor reports an ad ready: shown on the 3rd call, then every 2nd, per
			// location; every call closes once.
			ChartboostAdManager chartboost = new ChartboostAdManager();
			chartboost.Initialize("app", "signature");
			List<bool> shown = new List<bool>();
			for (int i = 0; i < 6; i++)
			{
				// Counting is per location with first 3 and every 2: calls 1 and 2 skip, call 3
				// shows, then call 5 shows. Each call closes once, so closed reaches 7.
				shown.Add(chartboost.ShowAdEveryXTimes(3, 2, "Postgame", AdManager.AdType.Fullscreen, 0, () => closed++));
			}
			Assert.Equal(new List<bool> { false, false, true, false, true, false }, shown);
			// Pause is a new location whose count starts again, so its first call does not show;
			// its close makes 8.
			Assert.False(chartboost.ShowAdEveryXTimes(3, 2, "Pause", AdManager.AdType.Fullscreen, 0, () => closed++));
			Assert.Equal(8, closed);

			// Video ads (the Android back end) and offers never fill; featured offers are paced.
			VungleManagerAndroid vungle = new VungleManagerAndroid();
			vungle.Initialize(qualeVex.BuildVariables.VungleAppId, 30, VungleManager.Gender.Female);
			vungle.DisplayIncentivizedAdvert(true, "Harold");
			// After an incentivised request the manager reports itself available, while no video
			// is.
			Assert.True(vungle.IsAvailable);
			Assert.False(vungle.IsVideoAvailable);
			int offers = 0;
			OfferWallManager.Instance.ShowedFeaturedOffer += () => offers++;
			for (int i = 0; i < 5; i++)
			{
				// The pacing is the same 3-then-every-2: of five calls the 3rd and 5th show, so
				// the event fires twice.
				OfferWallManager.Instance.ShowFeaturedOfferEveryXTimes(3, 2, "Menu");
			}
			Assert.Equal(2, offers);

			// The ads-off switch, kept across a restart.
			ads.Disable();
			Assert.False(ads.IsAvailable);
			// The same ads object is asked again after the framework's statics are rebuilt from
			// PlayerPrefs.
			Restart();
			Assert.False(ads.IsAvailable);
			ads.Enable();
			Assert.True(ads.IsAvailable);
		}

		[Fact]
		public void LocalLeaderboardsAndStatsAreSortedTrimmedAndSaved()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Assert.NotNull(qualeVex.Instance);
			// The local boards as the game's LocalLeaderboardsService keeps them: best first, ten at most.
			LocalLeaderboardsService boards = new LocalLeaderboardsService();
			boards.Initialize();
			boards.LocalPlayerName = "Harold";
			// Twelve scores, two over the ten-entry limit, so the two lowest, 8 and 7, must be
			// dropped.
			int[] scores = { 50, 120, 7, 300, 90, 15, 250, 60, 8, 1000, 33, 75 };
			foreach (int score in scores)
			{
				boards.SubmitScore("bestScore", score);
			}
			// With LowerIsBetter and MaxEntries 2, of 30, 10 and 20 only 10 and 20 stay, so b
			// comes first, then c.
			LeaderboardManager.LeaderboardOptions fastest = new LeaderboardManager.LeaderboardOptions { SortDirection = LeaderboardManager.SortDirection.LowerIsBetter, MaxEntries = 2 };
			LeaderboardManager.Instance.SetupLeaderboard("fastest", fastest);
			LeaderboardManager.Instance.SubmitScore("fastest", "a", 30);
			LeaderboardManager.Instance.SubmitScore("fastest", "b", 10);
			LeaderboardManager.Instance.SubmitScore("fastest", "c", 20);

			StatsManager stats = StatsManager.Instance;
			// MAX keeps 25 over 5. ACCUMULATE adds 75 and 10 to 85 seconds, which the TIME type
			// shows as 01:25. MIN keeps 12 over 40.
			stats.Set("floors", 25, StatsManager.TYPE.INT, StatsManager.SORT.MAX);
			stats.Set("floors", 5, StatsManager.TYPE.INT, StatsManager.SORT.MAX);
			stats.Set("time", 75, StatsManager.TYPE.TIME, StatsManager.SORT.ACCUMULATE);
			stats.Set("time", 10, StatsManager.TYPE.TIME, StatsManager.SORT.ACCUMULATE);
			stats.Set("fall", 40, StatsManager.TYPE.INT, StatsManager.SORT.MIN);
			stats.Set("fall", 12, StatsManager.TYPE.INT, StatsManager.SORT.MIN);
			// IsRecord reports the new best once; a second ask for floors, with no new value,
			// gives false.
			Assert.True(stats.IsRecord("floors"));
			Assert.Equal("01:25", stats.GetLast("time"));
			Assert.False(stats.IsRecord("floors"));
			EngineHost.Pause(true);

			// Both singletons are forgotten, so their Instance is rebuilt and must load boards and
			// stats from storage.
			Restart(typeof(LeaderboardManager), typeof(StatsManager));
			boards = new LocalLeaderboardsService();
			boards.Initialize();
			// Asking for up to 20 entries returns only the ten that were kept, best first.
			List<int> kept = boards.GetScoresSync("bestScore", 20, 0, 0).ConvertAll(e => e.Score);
			Assert.Equal(new List<int> { 1000, 300, 250, 120, 90, 75, 60, 50, 33, 15 }, kept);
			// The board's options are set again after the restart, before it is read.
			LeaderboardManager.Instance.SetupLeaderboard("fastest", fastest);
			Assert.Equal(new List<string> { "b", "c" }, new List<LeaderboardManager.LeaderboardEntry>(LeaderboardManager.Instance.GetTopEntries("fastest")).ConvertAll(e => e.Name));
			Assert.Equal("25", StatsManager.Instance.GetBest("floors"));
			Assert.Equal("01:25", StatsManager.Instance.GetBest("time"));
			Assert.Equal("12", StatsManager.Instance.GetBest("fall"));
		}

		[Fact]
		public void NativeDialogsAnswerWithTheirCancelButton()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			StringWriter log = CaptureLog();
			List<int> buttons = new List<int>();
			// No real dialog appears: the callback runs at once with button index 1, the cancel
			// button.
			PopupManager.Instance.ShowMessageWithButtons("Rescue", "Spend tokens?", "Yes", "No", b => buttons.Add(b));
			Assert.Equal(new List<int> { 1 }, buttons);
			string prompted = "unanswered";
			PopupManager.Instance.ShowPrompt("Name", "Your name", "Harold", (ok, text) => prompted = ok + ":" + text);
			// Prompts answer not-OK with empty text, even though a default text was offered.
			Assert.Equal("False:", prompted);
			PopupManager.Instance.ShowPasswordPrompt("Sign in", "Your account", "Login", (ok, login, password) => prompted = ok + ":" + login);
			Assert.Equal("False:", prompted);

			ReviewManager.Instance.AskForReview(5, 48, "Rate us", "Enjoying the game?");
			// The review request only logs its settings, with 0 h between the launch count and the
			// 48 h interval.
			Assert.Contains("review prompt \"Rate us\": Enjoying the game? (after 5 launches, 0 h, then every 48 h", log.ToString());
		}

		[Fact]
		public void UrlHelpersOpenPagesAndReportFailures()
		{
			if (Sandbox.Run(this)) return;
			string server = TestWorld.Online().BaseUrl;
			StringWriter log = CaptureLog();
			List<bool> results = new List<bool>();
			WWWUtility.OpenURL(server + "/security", (ok, www) => results.Add(ok));
			WWWUtility.OpenURL(server + "/resource/subscriber/avatar/1", (ok, www) => results.Add(ok));
			// Requests finish only as frames run, so no result exists straight after OpenURL.
			Assert.Empty(results);
			EngineHost.Frames(2);
			// Results arrive in request order: the first page is found, and the avatar path
			// reports failure.
			Assert.Equal(new List<bool> { true, false }, results);

			// true opens the page inside a web view, and false hands it to Application.OpenURL;
			// each choice logs its own line.
			WebUtility.OpenURL("http://example.com/inside", true);
			WebUtility.OpenURL("http://example.com/outside", false);
			Assert.Contains("web view http://example.com/inside", log.ToString());
			Assert.Contains("Application.OpenURL: http://example.com/outside", log.ToString());
		}

		/// <summary>
		/// An empty subclass gives BrandingManifest&lt;T&gt; a type of its own, whose Instance can
		/// be checked on its own.
		/// </summary>
		public class TestBranding : BrandingManifest<TestBranding>
		{
		}

		[Fact]
		public void VersionsCompareAndBrandingLoadsFromResources()
		{
			if (Sandbox.Run(this)) return;
			TestWorld.Engine();
			Assert.True(new VersionNumber("1.2.8.6261520") == BuildVersion.Version);
			Assert.Equal("1.2.8", BuildVersion.Version.ToString(false));
			// Parts compare as numbers: a missing part counts lower, so 1.2 is less than 1.2.1,
			// and 10 beats 9. Greater-than does look at the fourth part.
			Assert.True(new VersionNumber("1.2") < new VersionNumber("1.2.1"));
			Assert.True(new VersionNumber("1.10.0") > new VersionNumber("1.9.9"));
			Assert.True(new VersionNumber("1.2.3") == new VersionNumber("1.2.3.4"));
			Assert.True(new VersionNumber("1.2.3.5") > new VersionNumber("1.2.3.4"));
			// A part that is not a number turns the whole version into 0.0.0.
			Assert.Equal("0.0.0", new VersionNumber("1.x.3").ToString());

			// No manifest is found until a BrandingReference is registered at Db/Branding;
			// Instance then returns the very manifest it points to.
			Assert.Null(TestBranding.Instance);
			BrandingReference reference = ScriptableObject.CreateInstance<BrandingReference>();
			reference.ActiveManifest = ScriptableObject.CreateInstance<TestBranding>();
			EngineHost.RegisterAsset("Db/Branding", reference);
			Assert.Same(reference.ActiveManifest, TestBranding.Instance);
		}
	}
}
