/*
 * Fills a button list with debug actions and applies them to the active profile, the token balance
 * or the Quaravel connection when pressed. Rebuild clears and recreates the list, choosing a
 * connect or a disconnect button from the current authorization, so it runs again after each
 * connection change. The backing panel is sized and given a collider on the first build only. Back
 * input or a click outside the menu returns to the main menu.
 */
using UnityEngine;

/// <summary>
/// Debug panel for resetting the profile, granting ranks or tokens, and connecting or disconnecting
/// Quaravel.
/// </summary>
public class MenuDebug : MonoBehaviour
{
    /// <summary>
    /// Response IDs passed to AddResponseButton and matched again in OnListButton; the leaderboard
    /// button uses a literal ID instead.
    /// </summary>
    private const string Btn_Reset = "Reset";
    private const string Btn_ResetHighscore = "ResetHighscore";
    private const string Btn_AddRank = "AddRank";
    private const string Btn_AddTokens = "AddTokens";
    private const string Btn_AddMoreTokens = "AddMoreTokens";

    private const string Btn_QuaravelConnect = "QuaravelConnect";
    private const string Btn_QuaravelDisconnect = "QuaravelDisconnect";

    public TextButtonList ButtonList;
    public tk2dSlicedSprite Paper;

    /// <summary>
    /// Guards the one-time layout work at the end of Rebuild, which runs at least twice on first
    /// activation because OnEnable precedes Start.
    /// </summary>
    private bool _firstBuild = true;

    void Start()
    {
        Rebuild();
    }

	void OnEnable()
	{
        Rebuild();
		ButtonList.onButtonResponse += OnListButton;
	}

	void OnDisable()
	{
		ButtonList.onButtonResponse -= OnListButton;
	}

    private void Rebuild()
    {
        // Clearing first lets Rebuild run any number of times without duplicating buttons.
        ButtonList.Clear();

        ButtonList.AddResponseButton(Btn_Reset, "Reset Game");
        ButtonList.AddResponseButton(Btn_ResetHighscore, "Reset FB Score");
        ButtonList.AddResponseButton(Btn_AddRank, "Add Rank");
        ButtonList.AddResponseButton(Btn_AddTokens, "Add 5 Tokens");
        ButtonList.AddResponseButton(Btn_AddMoreTokens, "Add 500 Tokens");
        ButtonList.AddResponseButton("leaderboard","Leaderboard");

		if (EVDAFEN.QuaravelManager.Instance.IsAuthorized)
		{
			ButtonList.AddResponseButton(Btn_QuaravelDisconnect, "om.quaravel.disconnect".Localise());
		}
		else
		{
			ButtonList.AddQuaravelButton(Btn_QuaravelConnect, "mm.quaravel".Localise());
		}

        ButtonList.AddSpacing();
        ButtonList.AddMenuButton("Back", Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("gn.back"), "MainMenu");

        if (EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault)
        {
            Quaravel.Timer.Delay(0.1f, () =>
            {
                ButtonList.PointAt("Back");
            });
        }

        // Fit our background to the menu
        if (_firstBuild)
        {
            // The list is raised by half its height, and the panel is made 240 per unit of list
            // height plus 120, e.g. a height of 2 gives 600; doing this only once keeps repeated
            // rebuilds from shifting the list again or stacking colliders.
            ButtonList.transform.localPosition += Vector3.up * ButtonList.Height / 2f;
            Paper.dimensions = new Vector2(Paper.dimensions.x, 240f * ButtonList.Height + 120f);
            _firstBuild = false;

            Paper.gameObject.AddComponent<BoxCollider>();
        }
    }

	private void OnListButton(string ID)
	{
        var profile = EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile;
        switch( ID )
        {
            case Btn_AddRank:
                // Each stat is raised to the next rank's requirement only when below it, so a stat
                // already past the requirement is never lowered; the profile is saved afterwards.
                var requirements = profile.NextRankRequirements;

                Debug.Log("You were rank: "+profile.Rank);

                if( profile.Stats.GetSpeedupRecord(EVDAFEN.GameConstants.SpeedDashChallengeTypes.ClockChallenge) < requirements.ClockChallenge )
                {
                    profile.Stats.RegisterSpeedupRecord(EVDAFEN.GameConstants.SpeedDashChallengeTypes.ClockChallenge, requirements.ClockChallenge);
                }

                if( profile.Stats.HighestCombo < requirements.Combos )
                {
                    profile.Stats.HighestCombo = requirements.Combos;
                }

                if( profile.Stats.HighestFloor < requirements.Floors )
                {
                    profile.Stats.HighestFloor = requirements.Floors;
                }

                if( profile.Stats.HighestFloorWithoutCombos < requirements.NoComboFloors )
                {
                    profile.Stats.HighestFloorWithoutCombos = requirements.NoComboFloors;
                }

                EVDAFEN.PlayerProfileRegistry.Instance.SaveProfiles();
                Debug.Log("You are now rank: "+profile.Rank);

            break;
            case Btn_ResetHighscore:
                break;
            case "leaderboard":
                break;
            case Btn_Reset:
                profile.Reset();
                EVDAFEN.PlayerProfileRegistry.Instance.SaveProfiles();
            break;

            case Btn_AddTokens:
                HardCurrencyManager.Instance.Earn(5);
            break;

            case Btn_AddMoreTokens:
                HardCurrencyManager.Instance.Earn(500);
            break;

			case Btn_QuaravelConnect :
				// Rebuilding once the connect result arrives swaps the connect button for a
				// disconnect one when authorization succeeded.
				EVDAFEN.QuaravelManager.Instance.Connect().Wait( (Quaravel.AuthorizationResult result) =>
				                                            {
					Rebuild();
				});
			break;

			case Btn_QuaravelDisconnect :
				EVDAFEN.QuaravelManager.Instance.Disconnect();

				// An open profile menu, if there is one, is rebuilt too so it reflects the
				// disconnect.
				var profileMenu = FindObjectOfType<MenuProfile>();

				if( profileMenu != null )
				{
					profileMenu.Rebuild();
				}

				Rebuild();
			break;
        }
	}

    void Update()
    {
        if (EVDAFEN.InputUtility.IsBackDown || Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu)
        {
            MenuManager.Instance.GotoMenu("MainMenu");
        }
    }
 }
