// The assets of the project's Resources folder and the art that the scenes reference, built in code:
// MenuSettings, DynamicFontSettings, the Menu/* and Prefabs/* prefabs, the character theme, and
// blank placeholders for the art (sprite collections of named blank definitions, fonts with
// character advances, empty textures, silent clips). Text data stays in the Resources files.
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
	public static class Assets
	{
		/// <summary>
		/// Null until Register has run; Register fills each of these fields.
		/// </summary>
		public static tk2dFontData MenuFont;
		public static tk2dFontData SignFont;
		public static tk2dSpriteCollectionData MenuSprites;
		public static tk2dSpriteCollectionData FloorSprites;
		public static tk2dSpriteCollectionData BackgroundSprites;
		public static tk2dSpriteCollectionData ForegroundSprites;
		public static tk2dSpriteCollectionData HaroldSprites;
		public static tk2dSpriteCollectionData ComboSprites;
		public static CharacterTheme Harold;
		public static Texture2D Portrait;
		public static Texture2D LoadingTexture;

		/// <summary>
		/// The art is built first because MenuPrefabs and Popups read MenuSprites, MenuFont and
		/// Portrait from these fields. Each asset is registered under the same path string its user
		/// asks for, e.g. FriendBoostPopup passes "Prefabs/FriendBoostPopup" to Resources.Load.
		/// </summary>
		public static void Register()
		{
			MenuFont = Font("Menu Font", 1f);
			// Advances scale with the line height, so an 'A' in this font advances 0.6 × 0.07 =
			// 0.042.
			SignFont = Font("Sign Font", 0.07f);
			MenuSprites = Collection("Menu Sprites", MenuSpriteDefinitions());
			FloorSprites = Collection("Floor Sprites", FloorDefinitions());
			// Numbered gives "background/0" to "background/4", each 640 by 512 pixels.
			BackgroundSprites = Collection("Background Sprites", Numbered("background/", 5, 640, 512));
			ForegroundSprites = Collection("Foreground Sprites", Numbered("wall/", 4, 127, 256));
			HaroldSprites = Collection("Harold Sprites", Numbered("harold/", 15, 32, 48));
			ComboSprites = Collection("Combo Sprites", Numbered("combo/", 11, 160, 64));
			Portrait = Make.Texture("default", 48, 48);
			LoadingTexture = Make.Texture("loading", 64, 64);

			MenuSettings menuSettings = ScriptableObject.CreateInstance<MenuSettings>();
			menuSettings.name = "MenuSettings";
			// A layer mask with only the bit of Make.MenuLayer set.
			menuSettings.MenuLayers = 1 << Make.MenuLayer;
			EngineHost.RegisterAsset("MenuSettings", menuSettings);

			DynamicFontSettings fontSettings = ScriptableObject.CreateInstance<DynamicFontSettings>();
			fontSettings.name = "DynamicFontSettings";
			// A single entry, the menu font at scale 1.
			fontSettings.Entries = new DynamicFontSettings.Entry[] { new DynamicFontSettings.Entry { Font = MenuFont, Scale = 1f } };
			EngineHost.RegisterAsset("DynamicFontSettings", fontSettings);

			Harold = ScriptableObject.CreateInstance<CharacterTheme>();
			Harold.name = "Harold";
			Harold.Id = "ch.harold";
			Harold.ThemeCollectionData = HaroldSprites;
			Harold.Step = Make.Clip("step");
			Harold.Fall = Make.Clip("fall");
			Harold.Greeting = Make.Clip("greeting");
			Harold.HighJump = Make.Clip("jump_high");
			Harold.MediumJump = Make.Clip("jump_medium");
			Harold.LowJump = Make.Clip("jump_low");
			Harold.Pause = Make.Clip("pause");
			// The trail is its own prefab on layer 0 carrying a ParticleSystem.
			Harold.TrailParticlePrefab = Make.Prefab("Trail", 0).AddComponent<ParticleSystem>();
			EngineHost.RegisterAsset("Profiles/CharacterThemes/Harold", Harold);
			EngineHost.RegisterAsset("Profiles/default", Portrait);
			// The portraits of the fake friends that FacebookScoresManager lists.
			foreach (string friend in new[] { "harold", "wendy", "ravegirl", "dave", "jane" })
			{
				// Each friend gets a 48 by 48 texture named after it, at "Profiles/<name>".
				EngineHost.RegisterAsset("Profiles/" + friend, Make.Texture(friend, 48, 48));
			}

			MenuPrefabs();
			Popups();
		}

		// --- Placeholder art ---

		// One advance a character, in units of the line height.
		static tk2dFontData Font(string name, float lineHeight)
		{
			// The table covers character codes 0 to 255; a character past 255 has no entry.
			tk2dFontData font = Make.Prefab(name, 0).AddComponent<tk2dFontData>();
			font.lineHeight = lineHeight;
			font.chars = new tk2dFontChar[256];
			for (int c = 0; c < font.chars.Length; c++)
			{
				// The checks run in order, so 'M' and 'W' get 0.8 before the uppercase test could
				// give them 0.6, and 'i', 'l' and '|' get 0.28. "Mi" in the menu font advances 0.8
				// + 0.28 = 1.08. Codes below 32 advance 0; Latin-1 capitals such as 0xC0 also pass
				// char.IsUpper and get 0.6.
				float advance = 0.5f;
				if (c < 32)
				{
					advance = 0f;
				}
				else if (" .,:;'!|il".IndexOf((char)c) >= 0)
				{
					advance = 0.28f;
				}
				else if ("mwMW".IndexOf((char)c) >= 0)
				{
					advance = 0.8f;
				}
				else if (char.IsUpper((char)c) || char.IsDigit((char)c))
				{
					advance = 0.6f;
				}
				font.chars[c] = new tk2dFontChar { advance = advance * lineHeight };
			}
			return font;
		}

		// Blank definitions: a name and a size in pixels.
		static tk2dSpriteCollectionData Collection(string name, List<tk2dSpriteDefinition> definitions)
		{
			tk2dSpriteCollectionData data = Make.Prefab(name, 0).AddComponent<tk2dSpriteCollectionData>();
			// The list is copied into an array, so later changes to the list do not reach the
			// collection.
			data.spriteDefinitions = definitions.ToArray();
			return data;
		}

		static tk2dSpriteDefinition Definition(string name, int width, int height)
		{
			return new tk2dSpriteDefinition { name = name, regionW = width, regionH = height };
		}

		static List<tk2dSpriteDefinition> Numbered(string prefix, int count, int width, int height)
		{
			List<tk2dSpriteDefinition> list = new List<tk2dSpriteDefinition>();
			for (int i = 0; i < count; i++)
			{
				// The index is appended to the prefix, e.g. 15 Harold frames run from "harold/0"
				// to "harold/14".
				list.Add(Definition(prefix + i, width, height));
			}
			return list;
		}

		// Each floor skin: left end, middle, right end and the sign of every tenth floor.
		static List<tk2dSpriteDefinition> FloorDefinitions()
		{
			List<tk2dSpriteDefinition> list = new List<tk2dSpriteDefinition>();
			// Skins 0 to 10 inclusive: 11 skins of four definitions, 44 in all.
			for (int skin = 0; skin <= 10; skin++)
			{
				list.Add(Definition("floor" + skin + "/left", 16, 16));
				list.Add(Definition("floor" + skin + "/middle", 16, 16));
				list.Add(Definition("floor" + skin + "/right", 16, 16));
				list.Add(Definition("floor" + skin + "/sign", 40, 32));
			}
			return list;
		}

		static List<tk2dSpriteDefinition> MenuSpriteDefinitions()
		{
			List<tk2dSpriteDefinition> list = new List<tk2dSpriteDefinition>
			{
				Definition("paper", 64, 64),
				Definition("button", 64, 48),
				Definition("pointer", 24, 24),
				Definition("ticker", 32, 40),
				Definition("token", 24, 24),
				Definition("slider", 64, 40),
				Definition("m_soundandmusic/0", 40, 40),
				Definition("m_soundandmusic/1", 40, 40),
				Definition("divider", 240, 4),
				Definition("highlight", 64, 48),
				Definition("tab", 64, 40),
				Definition("spinner", 32, 32),
				Definition("portrait", 48, 48),
				Definition("progress", 240, 16),
				Definition("clock", 64, 64),
				Definition("clock_hand", 8, 28),
				Definition("hurryup", 320, 64),
				Definition("combo_meter", 96, 24),
				Definition("touch", 120, 120),
				Definition("logo", 160, 64)
			};
			// Adds "graffiti/0" to "graffiti/11" and "Ranks/0" to "Ranks/10"; the climbing-king
			// achievement icons below run from _0 to _3.
			list.AddRange(Numbered("graffiti/", 12, 320, 80));
			list.AddRange(Numbered("Ranks/", 11, 64, 64));
			list.Add(Definition("achievement_jumpaholic_1", 48, 48));
			list.AddRange(Numbered("achievement_climbingking_", 4, 48, 48));
			foreach (string colour in new[] { "blue", "pink", "yellow", "white", "black" })
			{
				// One 120 by 48 sprite for each of the five colours.
				list.Add(Definition("evdafen_moregames_" + colour, 120, 48));
			}
			return list;
		}

		// --- Menu/* ---

		static GameObject MenuPrefab(string path)
		{
			// The object is named after the text past the last '/', so "Menu/Pointer" becomes
			// "Pointer"; a path with no '/' gives index -1 + 1 = 0 and keeps the whole path. Every
			// menu prefab is put on Make.MenuLayer.
			GameObject go = Make.Prefab(path.Substring(path.LastIndexOf('/') + 1), Make.MenuLayer);
			EngineHost.RegisterAsset(path, go);
			return go;
		}

		static void MenuPrefabs()
		{
			Make.Sprite(MenuPrefab("Menu/Pointer"), MenuSprites, "pointer");

			GameObject button = MenuPrefab("Menu/MenuTextButton");
			Make.Font(button, 0.1f, TextAnchor.MiddleLeft);
			Sounds(button.AddComponent<MenuTextButton>());
			button.AddComponent<RightToLeftHelper>();

			// The Quaravel-styled button: its text beside a bubble graphic (one for right-to-left).
			GameObject quaravel = MenuPrefab("Menu/MenuQuaravelButton");
			Make.Font(quaravel, 0.1f, TextAnchor.MiddleLeft);
			GameObject container = Make.Child(quaravel, "Container", 0.4f, 0f, 0.05f);
			MenuTextButtonQuaravel quaravelButton = quaravel.AddComponent<MenuTextButtonQuaravel>();
			Sounds(quaravelButton);
			quaravelButton.Container = container.transform;
			// Both bubbles are sliced at 240 by 50; the right-to-left one starts inactive.
			quaravelButton.Gfx = Make.Sliced(Make.Child(container, "Gfx"), "button", 240f, 50f);
			GameObject arabic = Make.Child(container, "Gfx Arabic");
			quaravelButton.GfxArabic = Make.Sliced(arabic, "button", 240f, 50f);
			arabic.SetActive(false);

			// The slider: a track, a handle to drag and the value beside it.
			GameObject slider = MenuPrefab("Menu/MenuSlider");
			MenuSlider menuSlider = slider.AddComponent<MenuSlider>();
			Sounds(menuSlider);
			// The track sits at z 0.01 and the handle at -0.01, so the handle is drawn in front of
			// the track.
			menuSlider.SliderBG = Make.Sliced(Make.Child(slider, "Track", 0f, 0f, 0.01f), "slider", 80f, 40f);
			GameObject handle = Make.Child(slider, "Handle", 0f, 0f, -0.01f);
			Make.Sprite(handle, MenuSprites, "m_soundandmusic/0");
			Make.Box(handle, 0.17f, 0.17f);
			menuSlider.Button = handle.AddComponent<MenuSpriteButton>();
			Sounds(menuSlider.Button);
			// The value text sits 0.4 to the right of the slider's origin.
			menuSlider.Text = Make.Font(Make.Child(slider, "Value", 0.4f, 0f), 0.08f, TextAnchor.MiddleLeft);

			SplitButton(MenuPrefab("Menu/MenuToggleButton").AddComponent<MenuToggleButton>());
			SplitButton(MenuPrefab("Menu/MenuMultiChoiceButton").AddComponent<MenuMultiChoiceButton>());

			GameObject loader = MenuPrefab("Menu/StoreLoader");
			Make.Sprite(loader, MenuSprites, "spinner");
			loader.AddComponent<LoadSpinner>();

			Text("Menu/Text Small", 0.05f, 0);
			Text("Menu/Text Small Bold", 0.05f, 3);
			Text("Menu/Text Profile Caption", 0.055f, 3);
			Text("Menu/Text Medium", 0.08f, 0);
			Text("Menu/Text Medium No Override", 0.07f, 0);
			Text("Menu/Text Large", 0.11f, 0);

			// The nickname of a highscore row goes through the localisation's own font component.
			GameObject name = MenuPrefab("Menu/Hiscore Name");
			// The text mesh is added before DynamicFont, so its Apply finds this mesh through
			// GetComponent instead of adding one.
			Make.TextMesh(name, 0.08f, TextAnchor.MiddleLeft);
			// _anchor is a private serialized field, so it is set by name; renaming that field
			// breaks this line.
			Make.Field(name.AddComponent<Quaravel.Localisation.DynamicFont>(), "_anchor", TextAnchor.MiddleLeft);

			Make.Sprite(MenuPrefab("Menu/Divider"), MenuSprites, "divider");

			GameObject portrait = MenuPrefab("Menu/QuaravelPortrait");
			Make.Sprite(portrait, MenuSprites, "portrait");
			Make.Picture(Make.Child(portrait, "Portrait", 0f, 0f, -0.01f), Portrait, 0.16f);

			Make.Sliced(MenuPrefab("Menu/HighscoreSelected"), "highlight", 300f, 50f);

			// The category tabs of a highscore page.
			GameObject categories = MenuPrefab("Menu/HighscoreCategoryMenu");
			HighscoreCategoryMenu categoryMenu = categories.AddComponent<HighscoreCategoryMenu>();
			// The three tabs are 0.4 apart, at x 0.15, 0.55 and 0.95.
			categoryMenu.Score = CategoryButton(categories, "Score", 0.15f, "hs.score");
			categoryMenu.Floor = CategoryButton(categories, "Floor", 0.55f, "hs.floors");
			categoryMenu.Combo = CategoryButton(categories, "Combo", 0.95f, "hs.combo");

			// A ticker message: its text, and a picture (a friend's avatar) in front of it.
			GameObject message = MenuPrefab("Menu/TickerMessage");
			Make.Font(message, 0.06f, TextAnchor.MiddleLeft);
			message.AddComponent<TickerMessage>();
			// The image is placed 0.06 to the left of the text's origin.
			Make.Picture(Make.Child(message, "Image", -0.06f), Portrait, 0.08f);
		}

		static void Sounds(MenuButton button)
		{
			button.SndOver = Make.Clip("btn_over");
			button.sndClick = Make.Clip("btn_click");
		}

		static void Text(string path, float size, int colour)
		{
			// Every text prefab is anchored middle-left; only size and colour differ.
			DynamicFont font = Make.Font(MenuPrefab(path), size, TextAnchor.MiddleLeft);
			font.FontColor = colour;
		}

		static void SplitButton(MenuSplitButton button)
		{
			Sounds(button);
			GameObject go = button.gameObject;
			// The label sits at the button's origin and the value 0.5 to its right, with the value
			// given colour 3.
			button.LabelMesh = Make.Font(Make.Child(go, "Label"), 0.1f, TextAnchor.MiddleLeft);
			button.ValueMesh = Make.Font(Make.Child(go, "Value", 0.5f), 0.1f, TextAnchor.MiddleLeft);
			button.ValueMesh.FontColor = 3;
		}

		static HighscoreCategoryButton CategoryButton(GameObject menu, string name, float x, string key)
		{
			GameObject go = Make.Child(menu, name, x);
			// A tab is 90 by 36 pixels; at 240 pixels a unit its box is 90/240 = 0.375 by 36/240 =
			// 0.15.
			Make.Sliced(go, "tab", 90f, 36f);
			Make.Box(go, 0.375f, 0.15f);
			Make.Font(Make.Child(go, "Text", 0f, 0f, -0.01f), 0.06f, TextAnchor.MiddleCenter, key);
			return go.AddComponent<HighscoreCategoryButton>();
		}

		// --- Prefabs/* ---

		static GameObject Popup(string path, float width, float height)
		{
			GameObject go = MenuPrefab(path);
			// Sizes are in units at 240 pixels each, so a 1.6 by 0.9 popup gets a paper of 384 by
			// 216 pixels.
			Make.Sliced(go, "paper", width * 240f, height * 240f);
			Make.Box(go, width, height);
			return go;
		}

		static DynamicFont PopupText(GameObject popup, float y, string key = null)
		{
			return Make.Font(Make.Child(popup, "Text", 0f, y, -0.01f), 0.06f, TextAnchor.MiddleCenter, key, 1.4f);
		}

		static tk2dTextMesh PopupAmount(GameObject popup)
		{
			// The amount sits 0.12 below the centre, with its token icon 0.08 to the left of the
			// number, which starts as "0".
			GameObject go = Make.Child(popup, "Amount", 0f, -0.12f, -0.01f);
			Make.Sprite(Make.Child(go, "Token", -0.08f), MenuSprites, "token");
			return Make.TextMesh(go, 0.1f, TextAnchor.MiddleLeft, "0");
		}

		static Transform PopupButton(GameObject popup, string name, float x, string key)
		{
			// Buttons sit 0.3 below the centre at z -0.02, in front of the text at -0.01 and the
			// paper at 0; the popup's own camera is placed on the negative z side looking towards
			// positive z.
			GameObject go = Make.Child(popup, name, x, -0.3f, -0.02f);
			Make.Sliced(go, "button", 140f, 40f);
			// 140 by 40 pixels make about 0.58 by 0.17 units at 240 pixels a unit.
			Make.Box(go, 0.58f, 0.17f);
			Make.Font(Make.Child(go, "Text", 0f, 0f, -0.01f), 0.07f, TextAnchor.MiddleCenter, key);
			// The transform is returned so a popup can keep it; FriendBoostPopup compares the
			// transform Popup passes to HitTransform with the one stored here.
			return go.transform;
		}

		static void Popups()
		{
			// The achievement that scrolls up the screen: icon, name, description and progress.
			GameObject scroller = MenuPrefab("Prefabs/AchievementScroller");
			// The scroller is built without Popup(), so it gets no box of its own.
			Make.Sliced(scroller, "paper", 360f, 80f);
			AchievementScroller achievement = scroller.AddComponent<AchievementScroller>();
			// Make.Field fills private serialized fields by name; each name must match the
			// component's field, e.g. "_messageText" in FriendBoostPopup.
			Make.Field(achievement, "_icon", Make.Sprite(Make.Child(scroller, "Icon", -0.6f, 0f, -0.01f), MenuSprites, "achievement_jumpaholic_1"));
			Make.Field(achievement, "_name", Make.Font(Make.Child(scroller, "Name", -0.45f, 0.06f, -0.01f), 0.06f, TextAnchor.MiddleLeft));
			Make.Field(achievement, "_description", Make.Font(Make.Child(scroller, "Description", -0.45f, -0.05f, -0.01f), 0.045f, TextAnchor.MiddleLeft));
			Make.Field(achievement, "_percent", Make.Font(Make.Child(scroller, "Percent", 0.65f, 0f, -0.01f), 0.06f, TextAnchor.MiddleRight));

			GameObject cheat = Popup("Prefabs/IAPCheatPopup", 1.6f, 0.9f);
			PopupText(cheat, 0.1f, "iap.cheat.text");
			// The OK button is not stored: any tap on the popup reaches HitTransform, which
			// dismisses it.
			PopupButton(cheat, "OK", 0f, "gn.ok");
			Sound(cheat.AddComponent<IAPCheatPopup>());

			GameObject error = Popup("Prefabs/IAPErrorPopup", 1.6f, 0.9f);
			PopupText(error, 0.1f, "iap.error.text");
			PopupButton(error, "Later", -0.35f, "iap.error.later");
			IAPErrorPopup errorPopup = error.AddComponent<IAPErrorPopup>();
			Sound(errorPopup);
			// Only the Try Again button is stored, so the popup can tell it apart from Later or
			// the paper.
			Make.Field(errorPopup, "_tryAgainButtonCollider", PopupButton(error, "Try Again", 0.35f, "iap.error.tryagain"));

			GameObject reconciled = Popup("Prefabs/IAPReconciledPopup", 1.6f, 0.9f);
			IAPReconciledPopup reconciledPopup = reconciled.AddComponent<IAPReconciledPopup>();
			Sound(reconciledPopup);
			Make.Field(reconciledPopup, "_reasonText", PopupText(reconciled, 0.15f));
			Make.Field(reconciledPopup, "_amountText", PopupAmount(reconciled));
			PopupButton(reconciled, "OK", 0f, "gn.ok");

			GameObject reward = Popup("Prefabs/QuaravelRewardPopup", 1.6f, 0.9f);
			QuaravelRewardPopup rewardPopup = reward.AddComponent<QuaravelRewardPopup>();
			Sound(rewardPopup);
			Make.Field(rewardPopup, "_messageText", PopupText(reward, 0.15f));
			Make.Field(rewardPopup, "_amountText", PopupAmount(reward));
			// QuaravelRewardPopup completes on any tap on it, so this button needs no field.
			PopupButton(reward, "OK", 0f, "gn.ok");

			GameObject boost = Popup("Prefabs/FriendBoostPopup", 1.6f, 0.9f);
			FriendBoostPopup boostPopup = boost.AddComponent<FriendBoostPopup>();
			Sound(boostPopup);
			Make.Field(boostPopup, "_messageText", PopupText(boost, 0.15f));
			Make.Field(boostPopup, "_amountText", PopupAmount(boost));
			PopupButton(boost, "OK", -0.35f, "gn.ok");
			// A tap on this transform completes with ConnectingToQuaravel; a tap on OK or on the
			// paper gives RewardCollected.
			Make.Field(boostPopup, "_connectButtonCollider", PopupButton(boost, "Connect", 0.35f, "mm.quaravel"));
		}

		static void Sound(Popup popup)
		{
			// Popup.HitTransform plays this clip when a subclass calls the base method after
			// handling the tap.
			popup.SndClick = Make.Clip("btn_click");
		}
	}
}
