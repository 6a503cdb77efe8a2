/*
 * Maintains the pages of a paginated leaderboard menu and refills them whenever the menu is shown
 * or the highscore category changes. RebuildLocalScores keeps a single local page only while not
 * authorized, reading its scores synchronously, and removes that page once authorized.
 * RebuildQuaravelScores creates its four pages on first use and afterwards clears and refills
 * them, or just shows a hint when not authorized. Arrow input scrolls the current page or moves
 * between pages.
 */
using UnityEngine;
using EVDAFEN;
using Quaravel.Localisation;

/// <summary>
/// Leaderboard screen: one local page when not connected to Quaravel, or friends, daily, weekly and
/// all-time pages when connected, all for the selected category.
/// </summary>
public class MenuHighscore : MonoBehaviour
{
    /// <summary>
    /// Number of rows requested from the local board for the local page.
    /// </summary>
    public const int LOCAL_HIGHSCORE_ROWS = 1;

    public HighscorePage PagePrefab;
    public Transform QuaravelHint;

    public TextButtonList ButtonList;
    public PaginatedMenu Pagination;
    public Menu Menu;

    private HighscorePage _localPage;
    private HighscorePage _friendsPage;
    private HighscorePage _dailyPage;
    private HighscorePage _weeklyPage;
    private HighscorePage _allTimePage;

	/// <summary>
	/// Shared by every page rebuild and replaced by CategoryChanged; each rebuilt page's top menu
	/// is set to it.
	/// </summary>
	private HighscoreCategory _currentHighscoreCategory = HighscoreCategory.FLOOR;

    /// <summary>
    /// Instantiates the prefab, names it so RemovePage(string) can find it, parents it under this
    /// object and appends it to the pagination.
    /// </summary>
    private HighscorePage CreatePage(string pName)
    {
        HighscorePage page = (HighscorePage)Instantiate(PagePrefab);
        page.name = pName;
        page.transform.parent = transform;

        Pagination.AddPage(page.transform);

        return page;
    }

    private void RemovePage(string pName)
    {
        HighscorePage toRemove = null;

        // Includes inactive children so a hidden page can still be found; only the first page with
        // the matching name is removed.
        foreach( var page in Pagination.GetComponentsInChildren<HighscorePage>(true) )
        {
            if( page.name == pName )
            {
                toRemove = page;
                break;
            }
        }

        if( toRemove != null )
        {
            Pagination.RemovePage(toRemove.transform);
            GameObject.Destroy(toRemove.gameObject);
        }
    }

    private void RemovePage(Transform pTransform)
    {
        if( pTransform != null )
        {
            Pagination.RemovePage(pTransform);
            GameObject.Destroy(pTransform.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Each of the three subscriptions made here is undone in OnDestroy.
        Menu.OnShow += Show;
        HighscoreCategoryMenu.OnCategoryChanged += CategoryChanged;

        ButtonList.AddMenuButton("Back", Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("gn.back"), "MainMenu");

        this.RegisterCultureChangedEvent(LanguageChanged);
    }

    private void RebuildQuaravelScores()
    {
        if( !EVDAFEN.QuaravelManager.Instance.IsAuthorized )
        {
            // Existing online pages are left as they are here; only the hint is shown.
            QuaravelHint.gameObject.SetActive(true);
            return;
        }

        QuaravelHint.gameObject.SetActive(false);

        if (_friendsPage == null)
        {
            _friendsPage = CreatePage("Friends Scores");
        }

        // Each page is created once and then reused: cleared, its spinner shown, and refilled with
        // a header, a top menu set to the current category, and scores for its view type.
        _friendsPage.Clear();
        _friendsPage.GetComponentInChildren<Spinner>().GetComponent<Renderer>().enabled = true;
        _friendsPage.AddTopHeader(Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("hs.quaravel.friends"));
		_friendsPage.AddTopMenu().SelectCategory( _currentHighscoreCategory );
		_friendsPage.PopulateScores(_currentHighscoreCategory, Quaravel.LeaderboardViewType.Contacts);

        if (_dailyPage == null)
        {
            _dailyPage = CreatePage("Daily Scores");
        }

        _dailyPage.Clear();
        _dailyPage.GetComponentInChildren<Spinner>().GetComponent<Renderer>().enabled = true;
        _dailyPage.AddTopHeader(Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("hs.quaravel.daily"));
        _dailyPage.AddTopMenu().SelectCategory( _currentHighscoreCategory );
        _dailyPage.PopulateScores(_currentHighscoreCategory, Quaravel.LeaderboardViewType.Daily);

        if (_weeklyPage == null)
        {
            _weeklyPage = CreatePage("Weekly Scores");
        }

        _weeklyPage.Clear();
        _weeklyPage.GetComponentInChildren<Spinner>().GetComponent<Renderer>().enabled = true;
        _weeklyPage.AddTopHeader(Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("hs.quaravel.weekly"));
        _weeklyPage.AddTopMenu().SelectCategory( _currentHighscoreCategory );
        _weeklyPage.PopulateScores(_currentHighscoreCategory, Quaravel.LeaderboardViewType.Weekly);

        if (_allTimePage == null)
        {
            _allTimePage = CreatePage("All Time Scores");
        }

        _allTimePage.Clear();
        _allTimePage.GetComponentInChildren<Spinner>().GetComponent<Renderer>().enabled = true;
        _allTimePage.AddTopHeader(Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("hs.quaravel.alltime"));
        _allTimePage.AddTopMenu().SelectCategory( _currentHighscoreCategory );
        _allTimePage.PopulateScores(_currentHighscoreCategory, Quaravel.LeaderboardViewType.Alltime);
    }

    private void RebuildLocalScores()
    {
        // If using quaravel API, no need for local leaderboard
        if (QuaravelManager.Instance.IsAuthorized)
        {
            // Once authorized, the local page is removed from the pagination and destroyed, so a
            // later unauthorized rebuild creates a fresh one.
            if (_localPage != null)
            {
                RemovePage(_localPage.transform);
                _localPage = null;
            }

            return;
        }

        if (_localPage == null)
        {
            _localPage = CreatePage("Local Scores");
        }

        _localPage.Clear();
        _localPage.GetComponentInChildren<Spinner>().GetComponent<Renderer>().enabled = true;
        _localPage.AddTopHeader(Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("hs.local"));
        _localPage.AddTopMenu().SelectCategory( _currentHighscoreCategory );

		// For now local scores only support the first row
		var res = EVDAFEN.ItcHighscores.Instance.LocalBoard.GetScoresSync( _currentHighscoreCategory.LeaderboardId, LOCAL_HIGHSCORE_ROWS, 0, 0 );

		// The scores arrive synchronously, so the spinner can be hidden right after the rows are
		// added.
		for( int i = 0; i < res.Count; ++i )
		{
			_localPage.TextField.AddQuaravelScore(res[i].Score, "ch.harold".Localize().UnconvertedStringValue, null);
		}

		_localPage.GetComponentInChildren<Spinner>().GetComponent<Renderer>().enabled = false;

        // With pointer input enabled by default, the pointer is placed on the first list button
        // after a 0.1 second delay.
        if (InputUtility.ShouldPointerBeEnabledByDefault)
        {
            Quaravel.Timer.Delay(0.1f, () =>
            {
                ButtonList.PointAt(0);
            });
        }
	}

    private HighscorePage CurrentPage
    {
        // Expects the pagination's current page to carry a HighscorePage; Update calls this on
        // every up or down press.
        get { return Pagination.CurrentPage.GetComponent<HighscorePage>(); }
    }

    // Update is called once per frame
    void Update()
    {
        if (InputUtility.IsBackDown)
        {
            MenuManager.Instance.GotoMenu("MainMenu");
        }

        if( InputUtility.IsDownDown)
        {
            CurrentPage.ScrollDown();
        }

        if( InputUtility.IsUpDown)
        {
            CurrentPage.ScrollUp();
        }

        if( InputUtility.IsRightDown)
        {
            // Left and right step the page index by one; any limiting of the index is left to
            // PaginatedMenu.
            ++Pagination.CurrentPageIndex;
        }

        if( InputUtility.IsLeftDown)
        {
            --Pagination.CurrentPageIndex;
        }
    }

    private void CategoryChanged( HighscoreCategory category )
    {
		// The category is stored before rebuilding so both rebuilds read the new value.
		_currentHighscoreCategory = category;

        // Reload menu to update highscores for new category
        RebuildLocalScores();
        RebuildQuaravelScores();
    }

    public void Show()
    {
        // Rebuild scores every menu is shown
        RebuildLocalScores();
        RebuildQuaravelScores();
    }

    private void LanguageChanged(Quaravel.Localisation.QuaravelCultureInfo obj)
    {
        // Only the Back button is rebuilt for the new language; page headers keep their text until
        // the next Show or category change.
        ButtonList.Clear();
        ButtonList.AddMenuButton("Back", Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("gn.back"), "MainMenu");
    }

    public void OnDestroy()
    {
        Menu.OnShow -= Show;
        HighscoreCategoryMenu.OnCategoryChanged -= CategoryChanged;
        this.UnregisterCultureChangedEvent(LanguageChanged);
    }
}
