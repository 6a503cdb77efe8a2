/*
 * Builds the profile statistics screen and the Quaravel identity panel beside it. Rebuild runs on
 * every enable and on each language change, and lays out one long stats column in MainTextField.
 * Four secondary text fields are placed under caption headers written into that column, and
 * MainTextField then reserves room for each of them. RebuildQuaravel shows the player's nickname,
 * id and avatar when user info exists, otherwise a platform-specific connect hint. The back key,
 * clicks outside the menu and the Back button return to the main menu, while clicking the connect
 * hint starts a Quaravel connection and rebuilds when it completes.
 */
using UnityEngine;
using Quaravel;
using EVDAFEN;
using Quaravel.Localisation;

public class MenuProfile : MonoBehaviour
{
	const string Btn_Share = "ProfileShare";

	public TextButtonList ButtonList;
	public MenuTextField MainTextField;
	public MenuTextField ClockChallengeTextField;
	public MenuTextField AvgClockChallengeTextField;
	public MenuTextField StreaksTextField;
	public MenuTextField ComboTextField;
	public MenuTextField RankupTextField;
	public tk2dSprite RankSprite;
	
	public DynamicFont QuaravelConnectHint;
	public Quaravel.Localisation.DynamicFont PlayerQuaravelNameText;
	public DynamicFont PlayerQuaravelIDText;
	public MeshRenderer PlayerQuaravelPortrait;
	public GameObject PlayerQuaravelPortraitLoader;
	public Texture2D PortraitHarold;
	public Texture2D PortraitQuaravel;

	UserInfo _userInfo;

	void Start()
	{
		// The Back entry takes the player to the MainMenu menu.
		ButtonList.AddMenuButton("Back", (string)LocalisationManager.Instance.GetTextValue("gn.back"), "MainMenu");
		ButtonList.onButtonResponse += OnButtonResponse;
		MenuManager.onButtonClicked += OnButtonClicked;
		if (InputUtility.ShouldPointerBeEnabledByDefault) this.ButtonList.PointAt(0);

		// Rebuild stats if language changes
		this.RegisterCultureChangedEvent(LanguageChanged, LocalisationManager.Priority.Medium);
	}

	/// <summary>
	/// The button list is cleared and Back is re-added so its label uses the newly loaded language,
	/// and then all stats text is regenerated.
	/// </summary>
	void LanguageChanged(QuaravelCultureInfo obj)
	{
		this.ButtonList.Clear();
		ButtonList.AddMenuButton("Back", (string)LocalisationManager.Instance.GetTextValue("gn.back"), "MainMenu");
		Rebuild();

		if (InputUtility.ShouldPointerBeEnabledByDefault) Timer.Delay(0.1f, () => this.ButtonList.PointAt(0));
	}

	void OnDestroy()
	{
		// Pairs with the culture-change registration made in Start.
		this.UnregisterCultureChangedEvent(LanguageChanged);
	}

	void OnEnable()
	{
		Rebuild();
		if (InputUtility.ShouldPointerBeEnabledByDefault) Timer.Delay(0.1f, () => this.ButtonList.PointAt(0));
	}

	/// <summary>
	/// The pAttempt parameter is not read in this method.
	/// </summary>
	void RebuildQuaravel(int pAttempt = 0)
	{
		var local = LocalisationManager.Instance;

		// User info decides between the identity panel and the connect hint.
		var userInfo = QuaravelManager.Instance.UserInfo;
		if (userInfo != null)
		{
			PlayerQuaravelNameText.gameObject.SetActive(true);
			PlayerQuaravelNameText.TextToRender = userInfo.Nickname;
			PlayerQuaravelNameText.Anchor = local.CurrentlyLoadedCulture.IsRightToLeft ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
			
			PlayerQuaravelIDText.gameObject.SetActive(true);
			PlayerQuaravelIDText.Text = userInfo.UserId;
			
			PlayerQuaravelPortrait.gameObject.SetActive(true);
			// The loader object is hidden as soon as the portrait is shown, before the avatar
			// request finishes.
			PlayerQuaravelPortraitLoader.SetActive(false);
			QuaravelManager.Instance.GetLocalUserAvatar().Wait(pAvatar =>
			{
				// The avatar arrives asynchronously, so the portrait object is tested first in
				// case it has been destroyed in the meantime, and the texture is replaced only
				// when the avatar actually has one.
				if (PlayerQuaravelPortrait) if (pAvatar != null && pAvatar.HasTexture)
					PlayerQuaravelPortrait.GetComponent<Renderer>().material.mainTexture = pAvatar.Texture;
			});

			QuaravelConnectHint.gameObject.SetActive(false);
		}
		else
		{
			PlayerQuaravelPortrait.gameObject.SetActive(true);
			// Without a user, the portrait shows the fixed PortraitQuaravel texture.
			PlayerQuaravelPortrait.GetComponent<Renderer>().material.mainTexture = PortraitQuaravel;
			PlayerQuaravelPortraitLoader.SetActive(false);

			PlayerQuaravelNameText.gameObject.SetActive(false);
			PlayerQuaravelIDText.gameObject.SetActive(false);

			QuaravelConnectHint.gameObject.SetActive(true);
			// ResetLocalPosition is forced on while the hint text is replaced and then restored to
			// its previous value.
			var cachedReset = QuaravelConnectHint.ResetLocalPosition;
			QuaravelConnectHint.ResetLocalPosition = true;
			// Devices with multi-touch, outside the editor, get the device wording; the editor and
			// other platforms get the PC wording.
			if (Input.multiTouchEnabled && !Application.isEditor)
			{
				// OriginalText stores the localisation key, while Text gets the translated string
				// word-wrapped to the hint mesh's WrapWidth and prefixed with two spaces.
				QuaravelConnectHint.OriginalText = "stats.quaravel.device";
				QuaravelConnectHint.Text = "  " + ((string)local.GetTextValue("stats.quaravel.device")).WordWrap(QuaravelConnectHint.GetTextMesh(), QuaravelConnectHint.WrapWidth);
			}
			else
			{
				QuaravelConnectHint.OriginalText = "stats.quaravel.pc";
				QuaravelConnectHint.Text = "  " + ((string)local.GetTextValue("stats.quaravel.pc")).WordWrap(QuaravelConnectHint.GetTextMesh(), QuaravelConnectHint.WrapWidth);
			}
			QuaravelConnectHint.ResetLocalPosition = cachedReset;
		}
	}
	
	public void Rebuild()
	{
		var local = LocalisationManager.Instance;
		var profile = PlayerProfileRegistry.Instance.ActiveProfile;
		var stats = profile.Stats;

		// Small gap placed between the groups of related stats.
		var extraSmallS = 0.023f;

		RebuildQuaravel();
		
		MainTextField.Clear();
		// A fixed top offset of 0.28 comes before the first stat row.
		MainTextField.AddSpace(0.28f);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.timespent"), MenuTextField.TextType.Small_Bold, TextUtility.FormatTimeSpanLong(stats.TimeSpentPlaying));
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.gamesplayed"), MenuTextField.TextType.Small_Bold, stats.SessionsCompleted);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.gamesquit"), MenuTextField.TextType.Small_Bold, stats.SessionsQuit);

		MainTextField.AddSpace(extraSmallS);

		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.highestfloor"), MenuTextField.TextType.Small_Bold, stats.HighestFloor.Value);
		// Averages are cast to int, so they are truncated: an average of 12.9 floors is shown as
		// 12.
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.avgfloor"), MenuTextField.TextType.Small_Bold, (int)stats.AverageFloorsPerSession);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.accumfloors"), MenuTextField.TextType.Small_Bold, stats.AccumulatedFloors.Value);

		MainTextField.AddSpace(extraSmallS);

		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.highestscore"), MenuTextField.TextType.Small_Bold, stats.HighestScore.Value);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.avgscore"), MenuTextField.TextType.Small_Bold, (int)stats.AverageScorePerSession);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.accumscore"), MenuTextField.TextType.Small_Bold, stats.AccumulatedScore.Value);

		MainTextField.AddSpace(extraSmallS);

		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.highestcombo"), MenuTextField.TextType.Small_Bold, stats.HighestCombo.Value);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.avgcombo"), MenuTextField.TextType.Small_Bold, (int)stats.AverageCombosPerSession);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.accumcombo"), MenuTextField.TextType.Small_Bold, stats.AccumulatedCombos);

		MainTextField.AddSpace(extraSmallS);

		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.timesjumped"), MenuTextField.TextType.Small_Bold, stats.TimesJumped);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.lostcombo"), MenuTextField.TextType.Small_Bold, stats.HighestLostCombo);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.highestnocombo"), MenuTextField.TextType.Small_Bold, stats.HighestFloorWithoutCombos);
		MainTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.avgcombolength"), MenuTextField.TextType.Small_Bold, (int)stats.AverageComboLength);

        // Each captioned section is preceded by a gap one Small_Bold line high.
        MainTextField.AddSpace(MainTextField.GetTextData(MenuTextField.TextType.Small_Bold).Height);

        // The caption's position is the anchor for the section below it: the clock-challenge field
        // is moved 0.07 units beneath it in world space.
        var header = MainTextField.AddText(MenuTextField.TextType.Profile_Caption, (string)local.GetTextValue("stats.ccheader"), TextAnchor.MiddleLeft, TextAlignment.Left);
        ClockChallengeTextField.transform.position = header.transform.position + Vector3.down * 0.07f;
        // In right-to-left cultures the caption is pushed right by one column width.
        if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
            header.transform.localPosition += Vector3.right * ClockChallengeTextField.ColumnWidth;
        ClockChallengeTextField.Clear();
        // Only levels 1 to 5 are read, and a level is listed only when its record is above zero;
        // records of 12, 0 and 5 for levels 1 to 3 show rows 1 and 3 only.
        for (int i = 1; i < 6; i++)
        {
            int time = stats.GetSpeedupRecord(i);
            if (i == 0 || time > 0)
            {
                if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
                {
                    // The level label puts the colon on the reading-start side, giving ":3" in
                    // right-to-left cultures and "3:" otherwise.
                    ClockChallengeTextField.AddPair(MenuTextField.TextType.Small, string.Format(":{0}", i), MenuTextField.TextType.Small_Bold, time);
                }
                else
                {
                    ClockChallengeTextField.AddPair(MenuTextField.TextType.Small, string.Format("{0}:", i), MenuTextField.TextType.Small_Bold, time);
                }
            }
        }
        // MainTextField reserves the sub-field's height minus three quarters of one line; a Height
        // of 0.12 with a LineHeight of 0.04 reserves 0.09.
        MainTextField.AddSpace(ClockChallengeTextField.Height - (ClockChallengeTextField.LineHeight * 0.75f));
        
        MainTextField.AddSpace(MainTextField.GetTextData(MenuTextField.TextType.Small_Bold).Height);

        header = MainTextField.AddText(MenuTextField.TextType.Profile_Caption, (string)local.GetTextValue("stats.ccavgheader"), TextAnchor.MiddleLeft, TextAlignment.Left);
        AvgClockChallengeTextField.transform.position = header.transform.position + Vector3.down * 0.07f;

        if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
            header.transform.localPosition += Vector3.right * AvgClockChallengeTextField.ColumnWidth;
        AvgClockChallengeTextField.Clear();
        for (int i = 1; i < 6; i++)
        {
            // Averages are floats and are shown truncated through the int cast below.
            float time = stats.GetSpeedupAverage(i);
            if (i == 0 || time > 0)
            {
                if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
                {
                    AvgClockChallengeTextField.AddPair(MenuTextField.TextType.Small, string.Format(":{0}", i), MenuTextField.TextType.Small_Bold, (int)time);
                }
                else
                {
                    AvgClockChallengeTextField.AddPair(MenuTextField.TextType.Small, string.Format("{0}:", i), MenuTextField.TextType.Small_Bold, (int)time);
                }
            }
        }
        MainTextField.AddSpace(AvgClockChallengeTextField.Height - (AvgClockChallengeTextField.LineHeight * 0.75f));
        
        MainTextField.AddSpace(MainTextField.GetTextData(MenuTextField.TextType.Small_Bold).Height);
        
        header = MainTextField.AddText(MenuTextField.TextType.Profile_Caption, (string)local.GetTextValue("stats.streaksheader"), TextAnchor.MiddleLeft, TextAlignment.Left);
        StreaksTextField.transform.position = header.transform.position + Vector3.down * 0.07f;
        if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
            header.transform.localPosition += Vector3.right * StreaksTextField.ColumnWidth;
        StreaksTextField.Clear();
        // The single-jump streak is always listed, and the double to quintuple streaks appear only
        // when above zero.
        StreaksTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.streaks.1"), MenuTextField.TextType.Small_Bold, stats.LongestJumpStreakSingle);
		if (stats.LongestJumpStreakDouble > 0) StreaksTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.streaks.2"), MenuTextField.TextType.Small_Bold, stats.LongestJumpStreakDouble);
		if (stats.LongestJumpStreakTriple > 0) StreaksTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.streaks.3"), MenuTextField.TextType.Small_Bold, stats.LongestJumpStreakTriple);
		if (stats.LongestJumpStreakQuadruple > 0) StreaksTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.streaks.4"), MenuTextField.TextType.Small_Bold, stats.LongestJumpStreakQuadruple);
		if (stats.LongestJumpStreakQuintuple > 0) StreaksTextField.AddPair(MenuTextField.TextType.Small, (string)local.GetTextValue("stats.streaks.5"), MenuTextField.TextType.Small_Bold, stats.LongestJumpStreakQuintuple);
        MainTextField.AddSpace(StreaksTextField.Height - (StreaksTextField.LineHeight  * 0.75f));
        
        MainTextField.AddSpace(MainTextField.GetTextData(MenuTextField.TextType.Small_Bold).Height);

        header = MainTextField.AddText(MenuTextField.TextType.Profile_Caption, (string)local.GetTextValue("stats.comboqualityheader"), TextAnchor.MiddleLeft, TextAlignment.Left);
        ComboTextField.transform.position = header.transform.position + Vector3.down * 0.07f;
        if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
            header.transform.localPosition += Vector3.right * ComboTextField.ColumnWidth;
        ComboTextField.Clear();
        // Qualities 0 to 9 are checked: quality 0 is always listed, even with a count of 0, and
        // the others appear only when their count is above zero.
        for (int c = 10, i = 0; i < c; i++)
        {
            int count = stats.GetComboCountOfQuality(i);
            if (i == 0 || count > 0)
            {
                // The quality names come from keys "stats.comboquality.names.0" to ".9", with a
                // colon appended.
                string name = ((string)local.GetTextValue("stats.comboquality.names." + i)) + ":";
                ComboTextField.AddPair(MenuTextField.TextType.Small, name, MenuTextField.TextType.Small_Bold, count);
            }
        }
		MainTextField.AddSpace(ComboTextField.Height - (ComboTextField.LineHeight * 0.75f));
        
		// Unlike the post-game badge, the sprite is looked up for every rank, including 0.
		RankSprite.spriteId = RankSprite.GetSpriteIdByName(string.Format("Ranks/{0}", profile.Rank));
		RankupTextField.Clear();

		// The header reads either the max-rank text or the requirements header, and the
		// requirement lines follow it.
		if (profile.IsMaxRank) RankupTextField.AddText(MenuTextField.TextType.Small_Bold, (string)local.GetTextValue("ranks.maxrank"), TextAnchor.MiddleLeft, TextAlignment.Left);
		else RankupTextField.AddText(MenuTextField.TextType.Small_Bold, (string)local.GetTextValue("ranks.requirements.header"), TextAnchor.MiddleLeft, TextAlignment.Left);

		RankupTextField.AddSpace(0.02f);

		var req = profile.NextRankRequirements;


		// A requirement line is added only when the requirement is set and not yet met: with
		// req.Floors 50 and a HighestFloor of 42 the line is shown, and at 50 or more it is
		// hidden.
		if (req.Floors > 0 && req.Floors > stats.HighestFloor)
			RankupTextField.AddText(MenuTextField.TextType.Small, (string)local.GetTextValue("ranks.requirement.floors", req.Floors), TextAnchor.MiddleLeft, TextAlignment.Left);

		if (req.Combos > 0 && req.Combos > stats.HighestCombo)
			RankupTextField.AddText(MenuTextField.TextType.Small, (string)local.GetTextValue("ranks.requirement.combo", req.Combos), TextAnchor.MiddleLeft, TextAlignment.Left);

		// The clock requirement is compared against the level 1 speedup record only.
		if (req.ClockChallenge > 0 && req.ClockChallenge > stats.GetSpeedupRecord(1))
			RankupTextField.AddText(MenuTextField.TextType.Small, (string)local.GetTextValue("ranks.requirement.clock", req.ClockChallenge), TextAnchor.MiddleLeft, TextAlignment.Left);

		if (req.NoComboFloors > 0 && req.NoComboFloors > stats.HighestFloorWithoutCombos)
			RankupTextField.AddText(MenuTextField.TextType.Small, (string)local.GetTextValue("ranks.requirement.nocombo", req.NoComboFloors), TextAnchor.MiddleLeft, TextAlignment.Left);

		// The block is placed above StartPosition by half its height, so each added requirement
		// line raises it by half a line.
		RankupTextField.transform.localPosition = RankupTextField.StartPosition + (Vector3.up * (RankupTextField.Height / 2f));
		if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
			RankupTextField.transform.localPosition += Vector3.right * RankupTextField.ColumnWidth;
	}
	
	/// <summary>
	/// The back key and a click outside any menu both return to MainMenu, and the early return
	/// stops a second navigation in the same frame.
	/// </summary>
	void Update()
	{
		if (InputUtility.IsBackDown)
		{
			MenuManager.Instance.GotoMenu("MainMenu");
			return;
		}

		if (Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu)
		{
			MenuManager.Instance.GotoMenu("MainMenu");
			return;
		}
	}
	
	void OnButtonResponse(string id)
	{
	}
	
	void OnButtonClicked(MenuButton btn)
	{
		var dynamicFont = btn.GetComponent<DynamicFont>();
		// Only a clicked button whose DynamicFont is the connect hint is handled, and the screen
		// is rebuilt once Connect completes, whatever the result.
		if (dynamicFont != null && dynamicFont == QuaravelConnectHint && QuaravelConnectHint != null)
		{
			QuaravelManager.Instance.Connect().Wait(result => Rebuild());
			return;
		}
	}
}
