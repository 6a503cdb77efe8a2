// The scenes "Menu" and "game" as builders for the engine stand-in: the objects those scenes hold,
// with the fields the game's scripts read, look up or bind filled as the saved scenes have them.
// Awake and OnEnable wait until a builder returns.
using UnityEngine;

namespace Start
{
	public static class Scenes
	{
		// The game view of the editor: 16:9 at the menus' 480 pixels.
		public const int ScreenWidth = 854;
		public const int ScreenHeight = 480;

		// Registers the assets and both scenes; call after EngineHost.Reset.
		public static void Register()
		{
			Screen.SetResolution(ScreenWidth, ScreenHeight, false);
			Assets.Register();
			EngineHost.RegisterScene("Menu", BuildMenu);
			EngineHost.RegisterScene("game", BuildGame);
		}

		// --- Both scenes ---

		static Camera MenuCamera(float depth)
		{
			GameObject go = Make.Root("Menu Camera", Make.MenuLayer);
			Camera camera = go.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			camera.nearClipPlane = -10f;
			camera.farClipPlane = 100f;
			camera.depth = depth;
			camera.cullingMask = 1 << Make.MenuLayer;
			camera.clearFlags = depth > 0f ? CameraClearFlags.Depth : CameraClearFlags.SolidColor;
			go.AddComponent<MenuCamera>();
			return camera;
		}

		// In both scenes, as CommonInitialization's once-a-process guard and the loading screens'
		// keep-one rule expect, so that either scene can be played first.
		static void Common(string music)
		{
			Make.Root("Common Initialization", 0).AddComponent<CommonInitialization>();
			Make.Root("Menu Manager", Make.MenuLayer).AddComponent<MenuManager>();
			Make.Root("Music Player", 0).AddComponent<MusicPlayer>().SndMusic = Make.Clip(music);
			Make.Root("Loading Screen", 0).AddComponent<LoadingScreen>().LoadingTexture = Assets.LoadingTexture;
			Make.Root("Quaravel Loading Screen", 0).AddComponent<QuaravelLoadingScreen>().LoadingTexture = Assets.LoadingTexture;
		}

		// A screen root as GotoMenu finds it by name, and the child that holds its script (hiding a
		// screen deactivates the root's children).
		static GameObject MenuScreen(string name)
		{
			return Make.Child(Make.Root(name, Make.MenuLayer), "Content");
		}

		// The screen's Menu, made after the screen's scripts: they start first (Start goes in the
		// order the components were made), so they have subscribed to Menu.OnShow and seeded their
		// state before Menu.Start hides them and shows the visible one.
		static Menu AddMenu(GameObject content, bool visible)
		{
			Menu menu = content.transform.parent.gameObject.AddComponent<Menu>();
			menu.IsVisible = visible;
			return menu;
		}

		static Ticker Ticker()
		{
			GameObject go = Make.Root("Ticker", Make.MenuLayer, 0f, -1f, -1f);
			Make.Sprite(go, Assets.MenuSprites, "ticker");
			return go.AddComponent<Ticker>();
		}

		// --- "Menu" ---

		public static void BuildMenu()
		{
			Camera camera = MenuCamera(0f);
			camera.gameObject.tag = "MainCamera";
			Common("music_menu");
			SplashScreen splash = Make.Root("Splash Screen", 0).AddComponent<SplashScreen>();
			splash.LoadingTexture = Assets.LoadingTexture;
			splash.FillColor = Color.black;
			Make.Root("Connect Debug Menu", 0).AddComponent<ConnectDebugMenu>();
			Ticker ticker = Ticker();

			MainMenu(ticker);
			Instructions();
			Profile();
			Highscore();
			Options();
			Shop("MainMenu", null);
			Credits();
			DebugScreen();
			CharacterSelect();
			ConfirmExit();
			RemoveAdsReminder();
			Testing();
		}

		static void MainMenu(Ticker ticker)
		{
			GameObject content = MenuScreen("MainMenu");
			MenuMain main = content.AddComponent<MenuMain>();
			main.Ticker = ticker;
			Make.Sprite(Make.Child(content, "Logo", 0f, 0.75f, 0.1f), Assets.MenuSprites, "logo");
			GameObject container = Make.Child(content, "Container", -0.4f, -0.95f);
			main.MenuContainer = container.transform;
			main.ButtonList = Make.Buttons(container, 0f, 0f);
			GameObject bubble = Make.Child(content, "Tip Bubble", 0.55f, 0.3f, 0.1f);
			Make.Sliced(bubble, "paper", 260f, 90f);
			main.FacebookRelaxBubble = bubble.transform;
			main.TipText = Make.Font(Make.Child(bubble, "Tip Text", -0.5f, 0f, -0.05f), 0.05f, TextAnchor.MiddleLeft, null, 1f);
			Make.Tokens(content, 1.45f, 0.85f);
			MoreGames(content);
			Make.Field(main, "_menu", AddMenu(content, true));
		}

		// The cross-promotion button (it hides itself while there is no promo).
		static void MoreGames(GameObject content)
		{
			GameObject go = Make.Child(content, "More Games", 1.35f, -0.6f);
			CrossPromotionButton promo = go.AddComponent<CrossPromotionButton>();
			GameObject button = Make.Child(go, "Button");
			Make.Sprite(button, Assets.MenuSprites, "evdafen_moregames_blue");
			Make.Box(button, 0.5f, 0.2f);
			promo.Button = button.AddComponent<MenuSpriteButton>();
			promo.ButtonText = Make.TextMesh(Make.Child(go, "Text", 0f, 0.03f, -0.01f), 0.05f, TextAnchor.MiddleCenter);
			promo.GetText = Make.TextMesh(Make.Child(go, "Get", 0f, -0.05f, -0.01f), 0.04f, TextAnchor.MiddleCenter, "Get it now!");
			promo.Icon = Make.Picture(Make.Child(go, "Icon", -0.3f, 0f, -0.01f), null, 0.15f);
		}

		static void Instructions()
		{
			GameObject content = MenuScreen("Instructions");
			MenuInstructions instructions = content.AddComponent<MenuInstructions>();
			Make.Paper(content, 3.2f, 1.7f);
			instructions.ButtonList = Make.Buttons(content, -0.9f, -0.7f, TextButtonList.ListDirection.Right);
			GameObject pages = Make.Child(content, "Pages", 0f, 0.15f);
			instructions.Pages = new Transform[4];
			for (int i = 0; i < 3; i++)
			{
				GameObject page = Make.Child(pages, "Page " + (i + 1));
				Make.Label(page, "Text", 0f, 0f, 0.08f, "is.page." + i, 2.6f);
				instructions.Pages[i] = page.transform;
			}
			// The last page: what the player's Quaravel account brings.
			GameObject share = Make.Child(pages, "Page 4");
			instructions.Pages[3] = share.transform;
			instructions.QuaravelConnected = Make.Label(share, "Quaravel Connected", 0f, 0f, 0.08f, "is.quaravel.connected", 2.6f).transform;
			instructions.QuaravelDisonnected = Make.Label(share, "Quaravel Disconnected", 0f, 0f, 0.08f, "is.quaravel.disconnected", 2.6f).transform;
			instructions.QuaravelNotUpgraded = Make.Label(share, "Quaravel Not Upgraded", 0f, 0f, 0.08f, "is.quaravel.notupgraded", 2.6f).transform;
			AddMenu(content, false);
		}

		static void Profile()
		{
			GameObject content = MenuScreen("Profile");
			MenuProfile profile = content.AddComponent<MenuProfile>();
			Make.Paper(content, 3.4f, 1.9f);
			profile.ButtonList = Make.Buttons(content, -1.6f, -0.85f);
			profile.MainTextField = Make.TextField(content, "Stats", -1.6f, 0.85f, 1.45f, 0.75f);
			profile.ClockChallengeTextField = Make.TextField(content, "Clock Challenge", 0f, 0f, 0f, 0.3f);
			profile.AvgClockChallengeTextField = Make.TextField(content, "Clock Challenge Averages", 0f, 0f, 0f, 0.3f);
			profile.StreaksTextField = Make.TextField(content, "Streaks", 0f, 0f, 0f, 0.5f);
			profile.ComboTextField = Make.TextField(content, "Combo Quality", 0f, 0f, 0f, 0.5f);
			profile.RankSprite = Make.Sprite(Make.Child(content, "Rank", 1.2f, 0.6f), Assets.MenuSprites, "Ranks/0");
			profile.RankupTextField = Make.TextField(content, "Rank Up", 0.8f, 0.25f, 0f, 0.8f);

			GameObject quaravel = Make.Child(content, "Quaravel", 0.8f, -0.45f);
			profile.PortraitHarold = Make.Texture("harold", 48, 48);
			profile.PortraitQuaravel = Make.Texture("quaravel", 48, 48);
			profile.PlayerQuaravelPortrait = Make.Picture(Make.Child(quaravel, "Portrait"), profile.PortraitQuaravel, 0.25f);
			GameObject loader = Make.Child(quaravel, "Portrait Loader", 0f, 0f, -0.01f);
			Make.Sprite(loader, Assets.MenuSprites, "spinner");
			loader.AddComponent<LoadSpinner>();
			profile.PlayerQuaravelPortraitLoader = loader;
			GameObject name = Make.Child(quaravel, "Name", 0.2f, 0.08f);
			Make.TextMesh(name, 0.07f, TextAnchor.UpperLeft);
			profile.PlayerQuaravelNameText = name.AddComponent<Quaravel.Localisation.DynamicFont>();
			profile.PlayerQuaravelIDText = Make.Font(Make.Child(quaravel, "Id", 0.2f, -0.05f), 0.045f, TextAnchor.MiddleLeft);
			// The connect hint is a button: a click on it connects.
			GameObject hint = Make.Child(quaravel, "Connect Hint", 0.2f, 0f);
			profile.QuaravelConnectHint = Make.Font(hint, 0.045f, TextAnchor.MiddleLeft);
			profile.QuaravelConnectHint.WrapWidth = 0.8f;
			Make.Box(hint, 0.8f, 0.3f, 0.4f);
			hint.AddComponent<MenuButton>();
			AddMenu(content, false);
		}

		static void Highscore()
		{
			GameObject content = MenuScreen("Highscore");
			MenuHighscore highscore = content.AddComponent<MenuHighscore>();
			highscore.Pagination = content.AddComponent<PaginatedMenu>();
			highscore.ButtonList = Make.Buttons(content, -1.6f, -0.85f);
			highscore.QuaravelHint = Make.Label(content, "Quaravel Hint", 0f, -0.7f, 0.06f, "mm.quaravel.tip").transform;
			highscore.PagePrefab = HighscorePage();
			highscore.Menu = AddMenu(content, false);
		}

		// The page that MenuHighscore copies for each leaderboard: a scrolling window with the text
		// field that lists the scores, and a spinner while they load.
		static HighscorePage HighscorePage()
		{
			GameObject go = Make.Prefab("Highscore Page", Make.MenuLayer);
			HighscorePage page = go.AddComponent<HighscorePage>();
			Make.Sliced(Make.Child(go, "Paper", 0f, 0f, 0.5f), "paper", 2.6f * 240f, 1.6f * 240f);
			GameObject window = Make.Child(go, "Window", -0.6f, 0.7f);
			page.ScrollContainer = window.AddComponent<MenuWindow>();
			page.ScrollContainer.Size = new Vector2(600f, 360f);
			page.ScrollContainer.Offset = new Vector2(-300f, -180f);
			page.TextField = Make.TextField(window, "Scores", 0f, 0f, 0f, 1f);
			GameObject spinner = Make.Child(go, "Spinner", 0f, -0.2f, -0.1f);
			Make.Sprite(spinner, Assets.MenuSprites, "spinner");
			spinner.AddComponent<Spinner>();
			return page;
		}

		static void Options()
		{
			GameObject content = MenuScreen("Options");
			MenuOptions options = content.AddComponent<MenuOptions>();
			options.Paper = Make.Paper(content, 2.6f, 1f, false);
			options.ButtonList = Make.Buttons(content, -0.9f, 0f);
			AddMenu(content, false);
		}

		// The token shop: four packs, the Quaravel pack with its reward, and Back to returnMenu.
		static void Shop(string returnMenu, GameController game)
		{
			GameObject content = MenuScreen("Shop");
			MenuShop shop = content.AddComponent<MenuShop>();
			shop.ReturnMenu = returnMenu;
			shop.Game = game;
			Make.Paper(content, 3.4f, 1.9f);
			Make.Label(content, "Title", 0f, 0.8f, 0.1f, "shop.title");
			shop.TokenPackSmall = Pack(content, "Pack Small", -1.2f, 25);
			shop.TokenPackMedium = Pack(content, "Pack Medium", -0.4f, 100);
			shop.TokenPackLarge = Pack(content, "Pack Large", 0.4f, 250);
			shop.TokenPackMassive = Pack(content, "Pack Massive", 1.2f, 1000);

			GameObject quaravel = Make.Child(content, "Pack Quaravel", 0f, -0.3f);
			Make.Sliced(quaravel, "button", 2.6f * 240f, 0.4f * 240f);
			Make.Box(quaravel, 2.6f, 0.4f);
			shop.TokenPackQuaravel = quaravel;
			shop.NoProgressBarText = Make.Font(Make.Child(quaravel, "Label", -1.2f, 0f, -0.01f), 0.06f, TextAnchor.MiddleLeft, "shop.quaravel.connect");
			shop.ProgressBarText = Make.Font(Make.Child(quaravel, "Progress Text", -1.2f, 0.07f, -0.01f), 0.06f, TextAnchor.MiddleLeft);
			GameObject bar = Make.Child(quaravel, "Progress Bar", -1.2f, -0.1f, -0.01f);
			shop.ProgressBar = bar.AddComponent<QuaravelProgressBar>();
			GameObject fill = Make.Child(bar, "Fill");
			Make.Sprite(fill, Assets.MenuSprites, "progress");
			shop.ProgressBar.VisualProgress = fill.transform;
			GameObject count = Make.Child(quaravel, "Reward", 1.0f, 0f, -0.01f);
			Make.Sprite(Make.Child(count, "Token", -0.08f), Assets.MenuSprites, "token");
			shop.QuaravelTokenCount = Make.TextMesh(count, 0.08f, TextAnchor.MiddleLeft);

			shop.ButtonList = Make.Buttons(content, -1.6f, -0.85f);
			AddMenu(content, false);
		}

		// A token pack: a tap on it buys; its first text is the price.
		static GameObject Pack(GameObject content, string name, float x, int tokens)
		{
			GameObject go = Make.Child(content, name, x, 0.25f);
			Make.Sliced(go, "button", 170f, 170f);
			Make.Box(go, 0.7f, 0.7f);
			Make.Font(Make.Child(go, "Price", 0f, -0.22f, -0.01f), 0.06f, TextAnchor.MiddleCenter);
			Make.Sprite(Make.Child(go, "Token", -0.08f, 0.05f, -0.01f), Assets.MenuSprites, "token");
			Make.TextMesh(Make.Child(go, "Tokens", 0f, 0.05f, -0.01f), 0.08f, TextAnchor.MiddleLeft, tokens.ToString());
			return go;
		}

		static void Credits()
		{
			GameObject content = MenuScreen("Credits");
			MenuCredits credits = content.AddComponent<MenuCredits>();
			Make.Paper(content, 3.4f, 1.9f);
			credits.ButtonList = Make.Buttons(content, -1.6f, -0.85f);
			credits.TextField = Make.TextField(content, "Text", -1.5f, 0.85f, 1.5f, 1f, 3);
			GameObject logo = Make.Child(content, "Logo", 1.2f, -0.7f);
			Make.Sprite(logo, Assets.MenuSprites, "logo");
			Make.Box(logo, 0.66f, 0.26f);
			credits.EVDAFENButton = logo.AddComponent<MenuSpriteButton>();
			AddMenu(content, false);
		}

		static void DebugScreen()
		{
			GameObject content = MenuScreen("Debug");
			MenuDebug debug = content.AddComponent<MenuDebug>();
			debug.Paper = Make.Paper(content, 2f, 1f, false);
			debug.ButtonList = Make.Buttons(content, -0.7f, 0f);
			AddMenu(content, false);
		}

		static void CharacterSelect()
		{
			GameObject content = MenuScreen("CharacterSelect");
			MenuCharacterSelect select = content.AddComponent<MenuCharacterSelect>();
			Make.Paper(content, 3f, 1.8f);
			Make.Field(select, "ButtonList", Make.Buttons(content, -1.2f, 0.75f));
			GameObject preview = Make.Child(content, "Preview", 0.8f, 0f);
			CharacterPreviewer previewer = preview.AddComponent<CharacterPreviewer>();
			Make.Field(previewer, "_characterSprite", Make.Sprite(Make.Child(preview, "Character"), Assets.HaroldSprites, "harold/0"));
			Make.Field(select, "_characterPreviewer", previewer);
			AddMenu(content, false);
		}

		static void ConfirmExit()
		{
			GameObject content = MenuScreen("ConfirmExit");
			MenuConfirmExit confirm = content.AddComponent<MenuConfirmExit>();
			Make.Paper(content, 1.6f, 0.6f);
			confirm.ButtonList = Make.Buttons(content, -0.5f, 0f, TextButtonList.ListDirection.Right);
			AddMenu(content, false);
		}

		// Its close and buy buttons call the screen by message, through ColliderButton.
		static void RemoveAdsReminder()
		{
			GameObject content = MenuScreen("RemoveAdsReminder");
			content.AddComponent<MenuRemoveAdsReminder>();
			Make.Paper(content, 2f, 1.2f);
			MessageButton(content, "Close", 0.85f, 0.45f, "OnCloseButton", "gn.back");
			MessageButton(content, "Remove Ads", 0f, -0.3f, "OnAdButton", "gn.ok");
			AddMenu(content, false);
		}

		// The Scoreloop plugin's test page, drawn with OnGUI while shown.
		static void Testing()
		{
			GameObject content = MenuScreen("MenuTesting");
			content.AddComponent<MenuTestingBehaviour>();
			AddMenu(content, false);
		}

		static void MessageButton(GameObject content, string name, float x, float y, string method, string key)
		{
			GameObject go = Make.Child(content, name, x, y, -0.01f);
			Make.Sliced(go, "button", 140f, 40f);
			Make.Box(go, 0.58f, 0.17f);
			Make.Font(Make.Child(go, "Text", 0f, 0f, -0.01f), 0.07f, TextAnchor.MiddleCenter, key);
			ColliderButton button = go.AddComponent<ColliderButton>();
			button.Target = content.transform;
			button.Method = method;
		}

		// --- "game" ---

		public static void BuildGame()
		{
			GameObject cameraObject = Make.Root("Game Camera", 0);
			cameraObject.tag = "MainCamera";
			Camera gameCamera = cameraObject.AddComponent<Camera>();
			gameCamera.orthographic = true;
			gameCamera.nearClipPlane = -10f;
			gameCamera.farClipPlane = 10f;
			gameCamera.cullingMask = ~(1 << Make.MenuLayer);
			gameCamera.clearFlags = CameraClearFlags.SolidColor;
			GameCameraController cameraController = cameraObject.AddComponent<GameCameraController>();
			Camera menuCamera = MenuCamera(1f);
			Common("music_game");

			GameObject controllerObject = Make.Root("Game Controller", 0);
			GameController game = controllerObject.AddComponent<GameController>();
			cameraController.Game = game;
			game.GameCamera = cameraController;
			game.MyParticleEmitter = Make.Root("Floor Particles", 0).AddComponent<ParticleSystem>();
			game.SndFallSmash = Make.Clip("fallsmash");
			game.FloorGraphics = Assets.FloorSprites;
			game.BackgroundGraphics = Assets.BackgroundSprites;
			game.ForegroundGraphics = Assets.ForegroundSprites;
			game.SignFont = Assets.SignFont;
			game.PlayerClass = Player(game);

			// Stays active until its Start, which hides it until the clock rings.
			GameObject hurry = Make.Root("Hurry Up", 0, 0f, 0f, -2f);
			Make.Sprite(hurry, Assets.MenuSprites, "hurryup");
			HurryUpScroller hurryUp = hurry.AddComponent<HurryUpScroller>();
			hurryUp.Camera = gameCamera;

			Ticker ticker = Ticker();
			FriendScores(game, menuCamera);

			Hud(game, menuCamera, hurryUp);
			Pause(game);
			Rescue(game);
			Postgame(game, ticker);
			Shop("Rescue", game);
		}

		static PlayerController Player(GameController game)
		{
			GameObject go = Make.Root("Player", 0);
			PlayerController player = go.AddComponent<PlayerController>();
			player.Game = game;
			Make.Field(player, "_sprite", Make.Sprite(Make.Child(go, "Sprite"), Assets.HaroldSprites, "harold/0"));
			Make.Field(player, "_characterTheme", Assets.Harold);

			// The combo reward badge, hidden until a combo ends.
			GameObject reward = Make.Root("Combo Reward", 0);
			ComboRewardController combo = reward.AddComponent<ComboRewardController>();
			combo.Game = game;
			combo.Sprite = Make.Sprite(Make.Child(reward, "Badge"), Assets.ComboSprites, "combo/0");
			combo.MyParticleEmitter = Make.Child(reward, "Particles").AddComponent<ParticleSystem>();
			System.Collections.Generic.List<AudioClip> sounds = new System.Collections.Generic.List<AudioClip>();
			for (int i = 0; i <= 10; i++)
			{
				sounds.Add(Make.Clip("combo" + i));
			}
			Make.Field(combo, "Sounds", sounds);
			reward.SetActive(false);
			Make.Field(player, "_comboRewardClass", combo);
			return player;
		}

		// Friends' markers at their floors, stacked at the top right of the menu camera's view.
		static void FriendScores(GameController game, Camera menuCamera)
		{
			GameObject go = Make.Root("Friend Scores", Make.MenuLayer, 1.6f, 0.9f);
			FriendScoreOrganizer organizer = go.AddComponent<FriendScoreOrganizer>();
			organizer.GameController = game;
			organizer.MenuCamera = menuCamera;
			organizer.PreviewStackCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

			GameObject prefab = Make.Prefab("Friend Score Indicator", Make.MenuLayer);
			FriendScoreIndicator indicator = prefab.AddComponent<FriendScoreIndicator>();
			indicator.DefaultPortrait = Assets.Portrait;
			indicator.Portrait = Make.Picture(Make.Child(prefab, "Portrait"), Assets.Portrait, 0.12f);
			indicator.ScoreText = Make.TextMesh(Make.Child(prefab, "Score", -0.08f, 0f), 0.05f, TextAnchor.MiddleRight);
			organizer.IndicatorPrefab = indicator;
		}

		static void Hud(GameController game, Camera menuCamera, HurryUpScroller hurryUp)
		{
			GameObject content = MenuScreen("Hud");
			MenuHud hud = content.AddComponent<MenuHud>();
			hud.Game = game;
			hud.LeftControlContainer = Make.Child(content, "Left Controls", -1.4f, -0.7f).transform;
			hud.RightControlContainer = Make.Child(content, "Right Controls", 1.4f, -0.7f).transform;
			hud.ControlPositioning = new MenuHud.ControlPositionData
			{
				MovementLeftPosition = 0.1f,
				MovementLeftPositionTablet = 0.15f,
				MovementRightPosition = -0.1f,
				MovementRightPositionTablet = -0.15f,
				JumpLeftPosition = 0.1f,
				JumpRightPosition = -0.1f
			};

			GameObject movement = Make.Child(content, "Movement", -1.3f, -0.7f);
			TouchControlSlider slider = movement.AddComponent<TouchControlSlider>();
			slider.Camera = menuCamera;
			slider.TouchSize = new Vector2(0.9f, 0.5f);
			slider.HighlightLeft = Highlight(movement, "Left", -0.225f);
			slider.HighlightRight = Highlight(movement, "Right", 0.225f);
			hud.MovementControls = slider;
			game.MovementSlider = slider;

			GameObject jump = Make.Child(content, "Jump", 1.3f, -0.7f);
			hud.JumpControls = TouchButton(jump, menuCamera, new Vector2(0.5f, 0.5f));
			game.JumpButton = hud.JumpControls;
			GameObject fullscreen = Make.Child(content, "Fullscreen Jump", 0f, 0f, 1f);
			hud.FullscreenJumpControls = TouchButton(fullscreen, menuCamera, new Vector2(3.6f, 2f));
			game.FullscreenJumpButton = hud.FullscreenJumpControls;

			game.ScoreDisplay = Make.TextMesh(Make.Child(content, "Score", 0f, 0.9f), 0.1f, TextAnchor.MiddleCenter, "0");
			// The balance shows during play; a tap opens the Shop only from Rescue, whose Back it
			// returns to.
			Make.Field(Make.Tokens(content, 1.45f, 0.9f), "_clickEnabled", false);

			// The combo meter: the floors of the running combo and the bar that runs out.
			GameObject meter = Make.Child(content, "Combo Meter", -1.45f, 0.3f);
			ComboMeterController comboMeter = meter.AddComponent<ComboMeterController>();
			comboMeter.Game = game;
			GameObject number = Make.Child(meter, "Combo Number");
			comboMeter.ComboNumberObject = number;
			comboMeter.FloorCounter = Make.TextMesh(number, 0.1f, TextAnchor.MiddleCenter, "0");
			GameObject bar = Make.Child(meter, "Bar", 0f, -0.12f);
			Make.Sprite(bar, Assets.MenuSprites, "combo_meter");
			GameObject mask = Make.Child(bar, "Mask", 0f, 0f, -0.01f);
			Make.Sprite(mask, Assets.MenuSprites, "combo_meter");
			comboMeter.ComboMaskObject = mask;
			game.ComboMeter = comboMeter;

			// The clock whose turn speeds the tower up.
			GameObject clockObject = Make.Child(content, "Clock", -1.45f, 0.75f);
			ClockController clock = clockObject.AddComponent<ClockController>();
			clock.Game = game;
			clock.HurryUpScroller = hurryUp;
			clock.SndRing = Make.Clip("clock_ring");
			clock.SndHurry = Make.Clip("hurry");
			GameObject shake = Make.Child(clockObject, "Shake");
			Make.Sprite(shake, Assets.MenuSprites, "clock");
			clock.ShakeContainer = shake.transform;
			GameObject pointer = Make.Child(shake, "Pointer", 0f, 0f, -0.01f);
			Make.Sprite(pointer, Assets.MenuSprites, "clock_hand");
			clock.PointerTransform = pointer.transform;
			game.Clock = clock;
			AddMenu(content, true);
		}

		static TouchHighlight Highlight(GameObject parent, string name, float x)
		{
			GameObject go = Make.Child(parent, name, x);
			Make.Sprite(go, Assets.MenuSprites, "touch");
			return go.AddComponent<TouchHighlight>();
		}

		static TouchControlButton TouchButton(GameObject go, Camera camera, Vector2 size)
		{
			TouchControlButton button = go.AddComponent<TouchControlButton>();
			button.Camera = camera;
			button.TouchSize = size;
			button.Highlight = Highlight(go, "Highlight", 0f);
			return button;
		}

		static void Pause(GameController game)
		{
			GameObject content = MenuScreen("Pause");
			MenuPause pause = content.AddComponent<MenuPause>();
			pause.Game = game;
			pause.SndTryAgain = Make.Clip("tryagain");
			GameObject container = Make.Child(content, "Container", 0f, -0.85f, 0.05f);
			Make.Sliced(container, "paper", 1.4f * 240f, 1f * 240f);
			pause.MenuContainer = container.transform;
			Make.Label(container, "Title", 0f, 0.35f, 0.1f, "pause.title");
			pause.ButtonList = Make.Buttons(container, -0.35f, 0.15f);
			pause.ButtonList.transform.localPosition += Vector3.back * 0.05f;
			AddMenu(content, false);
		}

		static void Rescue(GameController game)
		{
			GameObject content = MenuScreen("Rescue");
			MenuRescue rescue = content.AddComponent<MenuRescue>();
			rescue.Game = game;
			Make.Paper(content, 2.2f, 1.3f);
			Make.Label(content, "Title", 0f, 0.5f, 0.1f, "rescue.title");
			GameObject countdown = Make.Child(content, "Countdown", 0f, 0.1f);
			Make.Sprite(countdown, Assets.MenuSprites, "clock");
			GameObject hand = Make.Child(countdown, "Hand", 0f, 0f, -0.01f);
			Make.Sprite(hand, Assets.MenuSprites, "clock_hand");
			rescue.ClockHand = hand.transform;
			rescue.ClockText = Make.TextMesh(Make.Child(countdown, "Seconds", 0f, 0f, -0.02f), 0.1f, TextAnchor.MiddleCenter);
			rescue.CountdownContainer = countdown;
			rescue.WatchingContainer = Make.Child(content, "Watching", 0f, 0.1f);
			rescue.ButtonList = Make.Buttons(content, -0.8f, -0.3f, TextButtonList.ListDirection.Right);
			GameObject cost = Make.Child(content, "Token Cost", 0.4f, -0.3f, -0.01f);
			Make.Sprite(cost, Assets.MenuSprites, "token");
			rescue.TokenCostContainer = cost.transform;
			rescue.TokenCost = Make.Font(Make.Child(cost, "Cost", 0.06f), 0.08f, TextAnchor.MiddleLeft);
			rescue.TokenBalance = Make.Tokens(content, 0.9f, 0.5f);
			AddMenu(content, false);
		}

		static void Postgame(GameController game, Ticker ticker)
		{
			GameObject content = MenuScreen("Postgame");
			MenuPostgame postgame = content.AddComponent<MenuPostgame>();
			postgame.Game = game;
			postgame.Ticker = ticker;
			postgame.HintCount = 8;
			postgame.SndHighscore = Make.Clip("highscore");
			postgame.SndGameover = Make.Clip("gameover");
			postgame.SndTryAgain = Make.Clip("tryagain");
			Make.Paper(content, 3f, 1.7f);
			postgame.HeaderSprite = Make.Sprite(Make.Child(content, "Header", 0f, 0.65f), Assets.MenuSprites, "graffiti/11");
			postgame.RankSprite = Make.Sprite(Make.Child(content, "Rank", 1.1f, 0.3f), Assets.MenuSprites, "Ranks/1");
			GameObject container = Make.Child(content, "Ad Shrink Container");
			postgame.AdShrinkContainer = container.transform;
			postgame.TextField = Make.TextField(container, "Results", -1f, 0.35f, 0f, 1.2f);
			postgame.ButtonList = Make.Buttons(container, -0.9f, -0.55f, TextButtonList.ListDirection.Right);

			GameObject share = Make.Child(content, "Share Box", 0.9f, -0.25f);
			postgame.ShareBox = share.AddComponent<ShareBox>();
			GameObject button = Make.Child(share, "Share On Quaravel");
			Make.Sliced(button, "button", 200f, 50f);
			Make.Box(button, 0.83f, 0.21f);
			Make.Font(Make.Child(button, "Text", 0f, 0f, -0.01f), 0.05f, TextAnchor.MiddleCenter);
			Make.Field(postgame, "_shareOnQuaravelButton", button.AddComponent<MenuButton>());
			AddMenu(content, false);
		}
	}
}
