/*
 * Builds and drives the post-game screen that appears after a run ends. Start adds the two
 * response buttons and stores the last played UTC date. Each OnEnable with a player fills the
 * score table, sets the highscore or game-over header and the rank-up badge, starts the hint
 * ticker and logs a "gameover" metrics event. It then relabels the Quaravel share button for the
 * current connection and account state. Button presses, the back key and clicks outside the menu
 * all go through HandleButton.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using EVDAFEN;
using Quaravel;
using Quaravel.Localisation;

public class MenuPostgame : MonoBehaviour
{
	public ShareBox ShareBox;
	
	public TextButtonList ButtonList;

	public MenuTextField TextField;
	
	public GameController Game;
	public Ticker Ticker;
	/// <summary>
	/// Number of standard ticker hint keys; the keys read are "t.hints.0" through
	/// "t.hints.(HintCount-1)".
	/// </summary>
	public int HintCount;
	const int QUARAVEL_CONNECTED_HINTS = 4, QUARAVEL_DISCONNECTED_HINTS = 4;

    const string ButtonIdPlayAgain = "PlayAgain";
    const string ButtonIdMenu = "Menu";

	public tk2dSprite HeaderSprite;
	public tk2dSprite RankSprite;

	public AudioClip SndHighscore, SndGameover, SndTryAgain;

	public Transform AdShrinkContainer;
	
	[SerializeField] MenuButton _shareOnQuaravelButton;

	/// <summary>
	/// Rank the player had the last time the rank-up badge was evaluated, used to detect a
	/// promotion between runs.
	/// </summary>
	int _lastSeenRank;

	void Start()
	{
		LocalisationManager local = LocalisationManager.Instance;

		ButtonList.AddResponseButton(ButtonIdMenu, (string)local.GetTextValue("pg.gotomenu"));
		ButtonList.AddResponseButton(ButtonIdPlayAgain, (string)local.GetTextValue("pg.playagain"));
		ButtonList.onButtonResponse += HandleButton;

        // Taken once at start, so the first post-game screen after launch compares against the
        // rank held at that point.
        _lastSeenRank = PlayerProfileRegistry.Instance.ActiveProfile.Rank;
        
        // Remember the date last played
        DateTime date = DateTime.UtcNow;
        // Year, month and day are stored as three separate values under the same last-played key.
        PersistentStore.GetInstance(PlayerStats.LastPlayedPersistantStorageKey).Set("year", date.Year);
        PersistentStore.GetInstance(PlayerStats.LastPlayedPersistantStorageKey).Set("month", date.Month);
        PersistentStore.GetInstance(PlayerStats.LastPlayedPersistantStorageKey).Set("day", date.Day);

	}


	void RefreshHighscore()
	{
        // Selects both the sound and the header graffiti sprite from the single highscore flag.
        if (GameController.IsHighscore)
        {
			Audio.Play(SndHighscore.name, SndHighscore);
            HeaderSprite.spriteId = HeaderSprite.GetSpriteIdByName("graffiti/10");

        }
        else
        {
			Audio.Play(SndGameover.name, SndGameover);
            HeaderSprite.spriteId = HeaderSprite.GetSpriteIdByName("graffiti/11");
        }
	}
	void RefreshRankup()
	{
		var rank = PlayerProfileRegistry.Instance.ActiveProfile.Rank;
		// Rank 0 has no sprite to look up, so the previous sprite id is left in place.
		if (rank > 0) RankSprite.spriteId = RankSprite.GetSpriteIdByName(string.Format("Ranks/{0}", rank));

		// The badge shows only on promotion: with _lastSeenRank 3 and rank 4 it is visible, and
		// because the stored rank is then updated to 4, the next screen hides it unless the rank
		// rises again.
		RankSprite.gameObject.SetActive(rank > _lastSeenRank);
		_lastSeenRank = PlayerProfileRegistry.Instance.ActiveProfile.Rank;
	}

    void ShowTickerHint()
    {
        Ticker.Clear();
        // Standard hint
		Ticker.AddMessage((string)LocalisationManager.Instance.GetTextValue("t.hints."+UnityEngine.Random.Range(0, HintCount)));

        // Quaravel hint
		if (QuaravelManager.Instance.IsAuthorized)
			Ticker.AddMessage((string)LocalisationManager.Instance.GetTextValue("t.hints.quaravel.connected."+UnityEngine.Random.Range(0, QUARAVEL_CONNECTED_HINTS)));
		else
			Ticker.AddMessage((string)LocalisationManager.Instance.GetTextValue("t.hints.quaravel.disconnected."+UnityEngine.Random.Range(0, QUARAVEL_DISCONNECTED_HINTS)));

        Ticker.Show();
    }
    void RecordPostgameMetrics()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
		data["coins"] = HardCurrencyManager.Instance.Amount;
        data["combo"] = Game.Player.LongestCombo.Value;
        data["continues"] = Game.RescuesUsed;
        // The preferred control method indexes this array directly, so it must be 0, 1 or 2,
        // mapping to normal, swapped and tilt.
        data["controls"] = new string[] { "normal", "swapped", "tilt" }[PlayerProfileRegistry.Instance.ActiveProfile.PreferredControlMethod];
        data["floors"] = Game.Player.LastFloor.Value;
        data["friendsPlaying"] = QuaravelFriendsManager.Instance.FriendCount;
		data["rank"] = PlayerProfileRegistry.Instance.ActiveProfile.Rank;
        data["score"] = Game.Player.Score;
        data["playtime"] = Game.GetSecondsPlayed();
        ItcMetrics.LogEvent("gameover", data);
    }
	void OnEnable()
	{
		// When a pointer is used by default, play again is selected after a 0.1 second delay.
		if (InputUtility.ShouldPointerBeEnabledByDefault) Timer.Delay(0.1f, () => ButtonList.PointAt(ButtonIdPlayAgain));
		

		// Without a player there are no results, so the table, header, ticker and metrics are
		// skipped, but the share label below is still refreshed.
		if (Game.Player != null)
		{
            QuaravelRewardPopup.CheckLevelUp();

			LocalisationManager local = LocalisationManager.Instance;

			TextField.Clear();
			TextField.AddPair(MenuTextField.TextType.Medium, (string)local.GetTextValue("pg.score")		, MenuTextField.TextType.Medium, "" + Game.Player.Score);
			TextField.AddPair(MenuTextField.TextType.Medium, (string)local.GetTextValue("pg.floors")	, MenuTextField.TextType.Medium, "" + Game.Player.LastFloor);
			TextField.AddPair(MenuTextField.TextType.Medium, (string)local.GetTextValue("pg.combo")		, MenuTextField.TextType.Medium, "" + Game.Player.LongestCombo);
			// Zero rescues shows the localised "none" text instead of the number 0.
			TextField.AddPair(MenuTextField.TextType.Medium, (string)local.GetTextValue("pg.continues")	, MenuTextField.TextType.Medium, "" + (Game.RescuesUsed > 0 ? "" + Game.RescuesUsed : (string)local.GetTextValue("gn.none")));
			RefreshHighscore();
			RefreshRankup();
            
            ShowTickerHint();

            RecordPostgameMetrics();
		}
        
		// Label keys: connect when not authorized, upgrade for an unverified account, otherwise
		// the normal share message.
		var sharetext = _shareOnQuaravelButton.GetComponentInChildren<DynamicFont>();
		if (!QuaravelManager.Instance.IsAuthorized)
		{
			sharetext.SetNewLocalisedKey("pg.share.quaravel.connect");
		}
		else if (QuaravelManager.Instance.UserInfo != null && QuaravelManager.Instance.UserInfo.AccountType == UserAccountType.Unverified)
		{
			sharetext.SetNewLocalisedKey("pg.share.quaravel.upgrade");
		}
		else
		{
			sharetext.SetNewLocalisedKey("pg.share.quaravel.msg");
		}

		// Removing before adding keeps exactly one subscription across repeated enables.
		MenuManager.onButtonClicked -= OnShareButtonClicked;
		MenuManager.onButtonClicked += OnShareButtonClicked;
	}

	void OnDisable()
	{
        // Checked for null because OnDisable can run when the Ticker reference is gone.
        if (Ticker != null)
        {
            Ticker.Hide();
        }

		if (QuaravelManager.Instance.IsAuthorized)
			MenuManager.onButtonClicked -= OnShareButtonClicked;
	}

	void HandleButton(string pId)
	{
		switch(pId)
		{
			case ButtonIdMenu:
				MenuManager.Instance.GotoSceneInstantly (ButtonIdMenu);
				break;
			case ButtonIdPlayAgain:
				// Switches to the HUD menu before restarting the game, then plays the try-again
				// sound.
				MenuManager.Instance.GotoMenu("Hud");
				Game.RestartGame();
				Audio.Play(SndTryAgain.name, SndTryAgain);
				break;
		}
	}
	
	void OnShareButtonClicked(MenuButton button)
	{
		if (button == _shareOnQuaravelButton)
		{
			if (!QuaravelManager.Instance.IsAuthorized)
			{
				// The label is updated only when the connection is granted; any other result
				// leaves it unchanged.
				QuaravelManager.Instance.Connect().Wait(pAuthResult => 
				{
					if (pAuthResult == AuthorizationResult.Granted)
					{
						if (QuaravelManager.Instance.UserInfo != null && QuaravelManager.Instance.UserInfo.AccountType == UserAccountType.Unverified)
						{
							_shareOnQuaravelButton.GetComponentInChildren<DynamicFont>().SetNewLocalisedKey("pg.share.quaravel.upgrade");
						}
						else
						{
							_shareOnQuaravelButton.GetComponentInChildren<DynamicFont>().SetNewLocalisedKey("pg.share.quaravel.msg");
						}
					}
				});
			}
			else if (QuaravelManager.Instance.UserInfo != null && QuaravelManager.Instance.UserInfo.AccountType == UserAccountType.Unverified)
			{
				// After a successful upgrade the button switches to the normal share message.
				QuaravelManager.Instance.UpgradeSimpleSignupAccount().Wait(pResult => {
					if (pResult == SimpleSignupUpgradeResult.Succeeded) _shareOnQuaravelButton.GetComponentInChildren<DynamicFont>().SetNewLocalisedKey("pg.share.quaravel.msg");
				});
			}
			else
			{
				QuaravelManager.Instance.OpenQuaravel();
			}
		}
	}

	void Update()
	{
		if (InputUtility.IsBackDown) HandleButton(ButtonIdPlayAgain);

		// A click that is not over any menu acts as play again, the same as the back key.
		if (Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu)
		{
			HandleButton(ButtonIdPlayAgain);
			return;
		}
	}
}
