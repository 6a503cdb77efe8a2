/*
 * Runs the main menu: a button list whose account button changes with the connection state, and a
 * ticker of localised hints. Start captures the container's rest position and builds both. Rebuild
 * then runs again on language change, on each later enable and after connection actions, and
 * always positions the container from that captured point. Awake and OnEnable run before Start, so
 * _hasOriginalPosition keeps them from restoring or rebuilding until Start has run. When friend
 * scores refresh, friends who beat the player replace the ticker contents, and a daily reward
 * check runs if the main menu is active.
 */
using System;
using Quaravel;
using Quaravel.Localisation;
using UnityEngine;

public class MenuMain : MonoBehaviour
{
    /// <summary>
    /// Number of hint keys read per state; the loops append 0 to 3, giving
    /// "t.menu.quaravel.connected.0" through ".3".
    /// </summary>
    const int QUARAVEL_CONNECTED_HINTS = 4;
    const int QUARAVEL_DISCONNECTED_HINTS = 4;

    /// <summary>
    /// Button IDs that ButtonList reports to OnListButton; Btn_Instructions is also passed to
    /// GotoMenu as a menu id.
    /// </summary>
    const string Btn_Play = "Play";
    const string Btn_Instructions = "Instructions";
    const string Btn_Quaravel = "Quaravel";
    const string Btn_Quit = "Quit";

    [SerializeField]
    private Menu _menu;
    public Transform MenuContainer;
    public TextButtonList ButtonList;
    public Ticker Ticker;

    public MenuButton DebugButton;

    public Transform FacebookRelaxBubble;
    public DynamicFont TipText;

    void Start()
    {
        ButtonList.onButtonResponse += OnListButton;

        // Captured before the first Rebuild, because Rebuild places the container relative to this
        // position.
        _hasOriginalPosition = true;
        _originalPosition = MenuContainer.localPosition;
        Rebuild();

        ClearAndAddStandardTickerMessages();
    }

    void Awake()
    {
        // Registered in Awake and removed in OnDestroy, so language changes still rebuild the menu
        // while it is disabled.
        this.RegisterCultureChangedEvent(LanguageChanged, LocalisationManager.Priority.LOW);
        _menu.OnShow += OnMenuShow;
    }

    void OnDestroy()
    {
        this.UnregisterCultureChangedEvent(LanguageChanged);
        _menu.OnShow -= OnMenuShow;
    }

    void OnMenuShow()
    {
        MenuShop.TryReconcilePurchases();
    }

    void LanguageChanged(QuaravelCultureInfo pChangedLanguage)
    {
        // Before Start runs, _originalPosition is still unset, so the container is left where it
        // is.
        if (_hasOriginalPosition)
        {
            MenuContainer.localPosition = _originalPosition;
        }
        Rebuild();

        ClearAndAddStandardTickerMessages();
    }

    /// <summary>
    /// With pClear false the standard hints are appended after existing messages;
    /// ShowFriendsWhoBeatYourScore relies on this to keep friend messages first. With both hint
    /// counts at 4, a full pass adds 8 messages.
    /// </summary>
    void ClearAndAddStandardTickerMessages(bool pClear = true)
    {
        if (pClear)
            Ticker.Clear();
        Debug.Log("Adding standard messages");

        this.Ticker.AddMessage(LocalisationManager.Instance.GetTextValue("t.menu.0"));
        this.Ticker.AddMessage(LocalisationManager.Instance.GetTextValue("t.menu.1"));
        // Chooses the key "t.menu.2_touch" or "t.menu.2_keyboard" from device touch support.
        this.Ticker.AddMessage(LocalisationManager.Instance.GetTextValue("t.menu.2_" + (EVDAFEN.DeviceInfo.IsTouchSupported ? "touch" : "keyboard")));
        this.Ticker.AddMessage(LocalisationManager.Instance.GetTextValue("t.menu.3"));
		if(EVDAFEN.QuaravelManager.Instance.IsAuthorized)
		{
			for(int i = 0; i < QUARAVEL_CONNECTED_HINTS; ++i)
			{
				this.Ticker.AddMessage(LocalisationManager.Instance.GetTextValue("t.menu.quaravel.connected." + i));
			}
		}
		else
		{
			for(int i = 0; i < QUARAVEL_DISCONNECTED_HINTS; ++i)
			{
				this.Ticker.AddMessage(LocalisationManager.Instance.GetTextValue("t.menu.quaravel.disconnected." + i));
			}
		}
    }

    void Rebuild()
    {
        ButtonList.Clear();

		// The bubble is activated first so the child lookup, which skips inactive objects by
		// default, can find the DynamicFont.
		FacebookRelaxBubble.gameObject.SetActive(true);
		if (TipText == null)
			TipText = FacebookRelaxBubble.gameObject.GetComponentInChildren<DynamicFont>();

		// If no DynamicFont is found, no account button is added at all.
		if (TipText != null)
		{
			if(!EVDAFEN.QuaravelManager.Instance.IsAuthorized)
			{
				ButtonList.AddQuaravelButton(Btn_Quaravel, LocalisationManager.Instance.GetTextValue("mm.quaravel"));
				TipText.SetNewLocalisedKey("mm.quaravel.tip");
			}
			else if(EVDAFEN.QuaravelManager.Instance.UserInfo != null && EVDAFEN.QuaravelManager.Instance.UserInfo.AccountType == Quaravel.UserAccountType.Unverified)
			{
				ButtonList.AddQuaravelButton(Btn_Quaravel, LocalisationManager.Instance.GetTextValue("mm.quaravel.upgrade"));
				TipText.SetNewLocalisedKey("mm.quaravel.upgrade.tip");
			}
			else
			{
				// Also reached when authorized but UserInfo is null.
				ButtonList.AddQuaravelButton(Btn_Quaravel, LocalisationManager.Instance.GetTextValue("mm.quaravel.open"));
				TipText.SetNewLocalisedKey("mm.quaravel.open.tip");
			}
		}

        ButtonList.AddSpacing(0.025f);

        ButtonList.AddResponseButton(Btn_Play, LocalisationManager.Instance.GetTextValue("mm.play"));
        ButtonList.AddResponseButton(Btn_Instructions, LocalisationManager.Instance.GetTextValue("mm.instructions"));
        ButtonList.AddMenuButton("Profile", LocalisationManager.Instance.GetTextValue("mm.profile"), "Profile");
        ButtonList.AddMenuButton("Highscore", LocalisationManager.Instance.GetTextValue("mm.highscore"), "Highscore");
        ButtonList.AddMenuButton("Options", LocalisationManager.Instance.GetTextValue("mm.options"), "Options");
        // The Quit button exists only in the editor and in Android, Windows and macOS players.
        if (Application.isEditor ||
            Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            ButtonList.AddResponseButton(Btn_Quit, LocalisationManager.Instance.GetTextValue("mm.exit"));
        }
     
        // Set from the captured position rather than added to the current one, so repeated
        // rebuilds do not stack. Example: list height 1.2 raises the container 1.5 units.
        MenuContainer.localPosition = _originalPosition + Vector3.up * (ButtonList.Height + 0.3f);
        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
            Quaravel.Timer.Delay(0.1f, () => ButtonList.PointAt(Btn_Play));
    }

    /// <summary>
    /// Raised by FriendsScoresRefreshed, which OnEnable subscribes to before asking for friend
    /// scores.
    /// </summary>
    void OnFriendsScoresRefreshed()
    {
        ShowFriendsWhoBeatYourScore();
        if (MenuManager.Instance.ActiveMenuId == "MainMenu")
        {
			// NoPendingRewards and NotShown register daily rewards and friend count.
			// ConnectingToQuaravel starts the same flow as the account button. CheckLevelUp runs
			// for every result.
			FriendBoostPopup.RunDailyCheck().Wait(pResult =>
			{
				if (pResult == FriendBoostPopup.FriendBoostResults.NoPendingRewards || pResult == FriendBoostPopup.FriendBoostResults.NotShown)
				{
					IcyTowerAchievements.Instance.RegisterDailyReward(EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedDailyRewards);
					IcyTowerAchievements.Instance.RegisterFriends(EVDAFEN.QuaravelFriendsManager.Instance.FriendCount);
				}
				else if (pResult == FriendBoostPopup.FriendBoostResults.ConnectingToQuaravel)
				{
					QuaravelButtonClicked();
				}
				QuaravelRewardPopup.CheckLevelUp();
			});
        }
    }

    void ShowFriendsWhoBeatYourScore()
    {
        // With no friends ahead, the ticker keeps its current messages.
        if (EVDAFEN.QuaravelFriendsManager.Instance.FriendsWhoBeatYourScore.Count > 0)
        {
            Ticker.Clear();
        }
        else
        {
            return;
        }

        int friendsGotten = 0;
        int friendsToGet = EVDAFEN.QuaravelFriendsManager.Instance.FriendsWhoBeatYourScore.Count;
        // Token for this pass; each callback compares it to _friendsLoad.
        int load = ++_friendsLoad;
        for (int i = 0; i < EVDAFEN.QuaravelFriendsManager.Instance.FriendsWhoBeatYourScore.Count; ++i)
        {
            LeaderboardEntry entry = EVDAFEN.QuaravelFriendsManager.Instance.FriendsWhoBeatYourScore[i]; 
            // Each friend needs two chained requests, user info and then avatar; the message is
            // only added in the avatar callback.
            User currentUser = EVDAFEN.QuaravelManager.Instance.Connection.Users.GetUser(entry.User.UserId);
            currentUser.GetUserInfo().Wait(pUser =>
            {
                currentUser.GetAvatar().Wait(pAvatar =>
                {
                    // A later load has cleared the ticker for its own messages.
                    if (load != _friendsLoad)
                        return;
                    // A missing avatar, or one without a texture, gives a text-only message.
                    Texture2D Image = null;
                    if (pAvatar != null && pAvatar.HasTexture)
                    {
                        Image = pAvatar.Texture;
                    }
                    this.Ticker.AddMessage(LocalisationManager.Instance.GetTextValue("t.facebook.friendbeatyou", entry.User.Nickname, entry.Score), Image);
                    // Counts completed avatar callbacks, which may finish in any order; the
                    // standard hints are added after the friends' messages once every one is in.
                    friendsGotten++;
                    // Compares against the count the loop started with, since a later load may
                    // clear and refill the list while requests are pending.
                    if (friendsGotten == friendsToGet)
                    {
                        ClearAndAddStandardTickerMessages(false);
                    }
                });
            });
        }
    }

    void OnEnable()
    {
        Ticker.Show();
        MenuManager.onButtonClicked += OnButtonClicked;

        EVDAFEN.QuaravelFriendsManager.Instance.FriendsScoresRefreshed += OnFriendsScoresRefreshed;
		// When authorized, loading scores leads to OnFriendsScoresRefreshed, which runs the daily
		// check. Otherwise the check runs here without CheckLevelUp.
		if (EVDAFEN.QuaravelManager.Instance.IsAuthorized) {
			EVDAFEN.QuaravelFriendsManager.Instance.LoadQuaravelFriendScores ();
		} else {
			FriendBoostPopup.RunDailyCheck().Wait(pResult =>
			{
				if (pResult == FriendBoostPopup.FriendBoostResults.NoPendingRewards || pResult == FriendBoostPopup.FriendBoostResults.NotShown)
				{
					IcyTowerAchievements.Instance.RegisterDailyReward(EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedDailyRewards);
					IcyTowerAchievements.Instance.RegisterFriends(EVDAFEN.QuaravelFriendsManager.Instance.FriendCount);
				}
				else if (pResult == FriendBoostPopup.FriendBoostResults.ConnectingToQuaravel)
				{
					QuaravelButtonClicked();
				}
			});
		}

        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
            ButtonList.PointAt();

        // The first enable comes before Start and skips this. Later enables rebuild so the account
        // button matches the current connection state.
        if (_hasOriginalPosition)
        {
            Rebuild();
        }
    }

    void OnDisable()
    {
        if (Ticker != null)
        {
            Ticker.Hide();
        }
        MenuManager.onButtonClicked -= OnButtonClicked;

        EVDAFEN.QuaravelFriendsManager.Instance.FriendsScoresRefreshed -= OnFriendsScoresRefreshed;
    }

    void OnListButton(string ID)
    {
        switch (ID)
        {
            case Btn_Quit:
                Quit();
                break;
            case Btn_Play:
                // A first-time player is sent to the instructions menu instead of the game.
                if (EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.IsFirstTimePlaying)
                    MenuManager.Instance.GotoMenu(Btn_Instructions);
                else
                    MenuManager.Instance.GotoSceneInstantly("game");
                break;

            case Btn_Instructions:
                MenuManager.Instance.GotoMenu(Btn_Instructions);
                break;

            case Btn_Quaravel:
                QuaravelButtonClicked();
                break;
        }
    }

	/// <summary>
	/// Uses the same three branches as Rebuild, so the action matches the label shown.
	/// </summary>
	void QuaravelButtonClicked()
	{
		if (!EVDAFEN.QuaravelManager.Instance.IsAuthorized)
		{
			EVDAFEN.QuaravelManager.Instance.Connect().Wait(result =>
			{
				// Rebuilds for any result so the button reflects the new state. Only Granted also
				// resets the ticker and requests friend scores.
				Rebuild();
				if (AuthorizationResult.Granted == result)
				{
					Ticker.Clear();
					ClearAndAddStandardTickerMessages();
					EVDAFEN.QuaravelFriendsManager.Instance.LoadQuaravelFriendScores();
				}
			});

		}
		else if (EVDAFEN.QuaravelManager.Instance.UserInfo != null && EVDAFEN.QuaravelManager.Instance.UserInfo.AccountType == Quaravel.UserAccountType.Unverified)
		{
			// Rebuilds only on success, which switches the label to the open variant.
			EVDAFEN.QuaravelManager.Instance.UpgradeSimpleSignupAccount().Wait(pResult =>
			{
				if (pResult == SimpleSignupUpgradeResult.Succeeded)
				{
					Rebuild();
				}
			});
		}
		else
		{
			EVDAFEN.QuaravelManager.Instance.OpenQuaravel();
		}
	}

    void OnButtonClicked(MenuButton btn)
    {
        if (btn != DebugButton)
            return;
    }

    void Update()
    {
        if (EVDAFEN.InputUtility.IsBackDown)
            Quit();
    }

    void Quit()
    {
        // The first press moves the pointer to Quit and a second press exits. With multi-touch
        // enabled it exits at once.
        if (ButtonList.PointingAt() == Btn_Quit || Input.multiTouchEnabled)
        {
            Application.Quit();
        }
        else
        {
            ButtonList.PointAt(Btn_Quit);
        }
    }

    private int _friendsLoad;
    private bool _hasOriginalPosition;
    private Vector3 _originalPosition;
}
