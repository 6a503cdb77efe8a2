/*
 * Shows a row of instruction pages that slide in and out horizontally, driven by Prev and Next
 * buttons, touch callbacks, back input and clicks. Reset moves every page to its start position
 * and sets the index to -1, after which GoToPage brings the chosen page in, either at once or by
 * tween, and completes the returned Async when done. Going past the last page starts the game
 * scene, and going back from the first returns to the main menu. The Next button reads Play when
 * the next step would leave the pages.
 */
using UnityEngine;
using EVDAFEN;

public class MenuInstructions : MonoBehaviour
{
    private const float PageFlipTime = 0.2f;

    public TextButtonList ButtonList;
    public Transform[] Pages;
    public Transform QuaravelConnected;
    public Transform QuaravelDisonnected;
    public Transform QuaravelNotUpgraded;

    /// <summary>
    /// Created by SetupButtons and used as its built marker; LanguageChanged clears it so the
    /// buttons are recreated with new text.
    /// </summary>
    private MenuTextButton _nextButton;

    /// <summary>
    /// -1 means no page is shown, which keeps GoToPage(0) from being a no-op after Reset and marks
    /// that no outgoing page needs tweening.
    /// </summary>
    private int _currentPageIndex = -1;

    private void SetupButtons()
    {
        if( _nextButton == null )
        {
            // Prev is added first and Next last, laid out left to right with a 1.4 gap between
            // them.
            ButtonList.Direction = TextButtonList.ListDirection.Right;

            ButtonList.AddResponseButton("Prev", Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("is.previous"));

            ButtonList.AddSpacing(1.4f);

            _nextButton = ButtonList.AddResponseButton("Next", Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("is.next"));

            _nextButton.SetAnchor(TextAnchor.UpperRight);

            // Destroy the RTL helper.
            RightToLeftHelper rtl = _nextButton.GetComponent<RightToLeftHelper>();
            Destroy(rtl);

            // The list stays hidden until GoToPage finishes a page change and activates it.
            ButtonList.gameObject.SetActive(false);
        }
    }

    private void LanguageChanged(Quaravel.Localisation.QuaravelCultureInfo obj)
    {
        ButtonList.Clear();
        _nextButton = null;

        Reset();

        ButtonList.PointAt(1);
    }

	void Start()
	{
        Reset();
        GoToPage(0, true);
        this.RegisterCultureChangedEvent(LanguageChanged);
	}

    void OnDestroy()
    {
        this.UnregisterCultureChangedEvent(LanguageChanged);
    }

	void OnEnable()
	{
		ButtonList.onButtonResponse += OnButton;

		Reset();
		GoToPage(0, true);

        if (InputUtility.ShouldPointerBeEnabledByDefault)
        {
            ButtonList.PointAt(1);
        }
	}


	void OnDisable()
	{
		ButtonList.onButtonResponse -= OnButton;
	}

	void TouchNext()
	{
		OnButton("Next");
	}

	void TouchPrev()
	{
		OnButton("Prev");
	}

	/// <summary>
	/// When PlayInsteadOfNext holds, Next loads the game scene, and otherwise it tweens forward;
	/// Prev tweens back from any later page, and from page 0 it returns to the main menu; both move
	/// the pointer once the tween finishes.
	/// </summary>
	private void OnButton(string pId)
	{
		if( pId == "Next")
		{
			if (!PlayInsteadOfNext())
            {
                GoToPage(_currentPageIndex + 1, false). Wait( () =>
                {
                    ButtonList.PointAt(1);
                });
            }
            else
            {
                MenuManager.Instance.GotoSceneInstantly("game");
            }
        }
        else if( pId == "Prev")
        {
			if( _currentPageIndex > 0)
            {
                GoToPage(_currentPageIndex - 1, false).Wait( () =>
                {
                    ButtonList.PointAt(0);
                });
            }
            else
            {
                MenuManager.Instance.GotoMenu("MainMenu");
            }
        }
    }

    private void Reset()
    {
        SetupButtons();

        // Reset to initial configuration
        _currentPageIndex = -1;
        // Pages must hold at least one entry; page 0 starts in view and every later page waits off
        // to the right.
        Pages[0].localPosition = PageInPosition;

        for (int i = 0; i < Pages.Length; i++)
        {
            // Hide all but the first.
            if (i > 0)
            {
                Pages[i].localPosition = PageOutRightPosition;
            }
        }

        // Hide optional pages.
        Pages[Pages.Length - 1].gameObject.SetActive(CanShowSharePage());
    }

    /// <summary>
    /// Gives a one-based ID, e.g. index 0 yields "ScreenInstructions1".
    /// </summary>
    private string GetCurrentPageMetricId()
    {
        return "ScreenInstructions" + (_currentPageIndex + 1).ToString();
    }

    public Quaravel.Async GoToPage(int pIndex, bool instant)
    {
        var ret = new Quaravel.Async();

        // Early out cases.
        if (pIndex < 0 || pIndex >= Pages.Length)
        {
            Debug.LogWarning("Invalid page index");
            ret.Complete();
            return ret;
        }

        if (_currentPageIndex == pIndex)
        {
            // Nothing to do!
            ret.Complete();
            return ret;
        }


        // Exactly one of the three Quaravel status objects is active: not authorized, a standard
        // account, or otherwise connected.
        if (!QuaravelManager.Instance.IsAuthorized)
        {
            QuaravelConnected.gameObject.SetActive(false);
            QuaravelDisonnected.gameObject.SetActive(true);
            QuaravelNotUpgraded.gameObject.SetActive(false);
        }
		else if( QuaravelManager.Instance.UserInfo != null && QuaravelManager.Instance.UserInfo.AccountType == Quaravel.UserAccountType.Unverified )
        {
            QuaravelConnected.gameObject.SetActive(false);
            QuaravelDisonnected.gameObject.SetActive(false);
            QuaravelNotUpgraded.gameObject.SetActive(true);
		}
		else
        {
            QuaravelConnected.gameObject.SetActive(true);
            QuaravelDisonnected.gameObject.SetActive(false);
            QuaravelNotUpgraded.gameObject.SetActive(false);
        }

        // Instant page change.
        if ( instant )
        {
            Pages[pIndex].localPosition = PageInPosition;

            ButtonList.gameObject.SetActive(true);
            ret.Complete();
        }
        // Animated page change.
        else
        {
            // Hiding the list during the tween blocks further presses until the onComplete
            // callback shows it again.
            ButtonList.gameObject.SetActive(false);

            // Going forward a page.
            if (_currentPageIndex < pIndex)
            {
                // The incoming page starts on the side it enters from, and the outgoing page
                // leaves toward the other side.
                Pages[pIndex].transform.localPosition = PageOutRightPosition;

                // The creation of the first page causes problems.
                if (_currentPageIndex >= 0)
                {
                    Go.to(Pages[_currentPageIndex], PageFlipTime, new GoTweenConfig().localPosition(PageOutLeftPosition));
                }
            }
            // Going back a page.
            else
            {
                Pages[pIndex].transform.localPosition = PageOutLeftPosition;

                // The creation of the first page causes problems.
                if (_currentPageIndex >= 0)
                {
                    Go.to(Pages[_currentPageIndex], PageFlipTime, new GoTweenConfig().localPosition(PageOutRightPosition));
                }
            }

            Go.to(Pages[pIndex], PageFlipTime, new GoTweenConfig().localPosition(PageInPosition).onComplete(a =>
            {
                ButtonList.gameObject.SetActive(true);
                ret.Complete();
            }
            ));
        }

        // The index changes right away rather than after the tween, so the label choice below
        // already sees the target page.
        _currentPageIndex = pIndex;

        if (PlayInsteadOfNext())
        {
            _nextButton.SetText(Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("is.play"));
        }
        else
        {
            _nextButton.SetText(Quaravel.Localisation.LocalisationManager.Instance.GetTextValue("is.next"));
        }

        return ret;
    }

    private Vector3 PageOutRightPosition
    {
        get { return new Vector3(4, 0, 0); }
    }

    private Vector3 PageInPosition
    {
        get { return Vector3.zero; }
    }

    private Vector3 PageOutLeftPosition
    {
        get { return new Vector3(-4, 0, 0); }
    }

    private bool PlayInsteadOfNext()
    {
        // With four pages, index 3 gives true, index 2 gives true only when the share page cannot
        // be shown, and indexes -1 to 1 give false.
        if( _currentPageIndex < Pages.Length -1)
        {
            if( _currentPageIndex == Pages.Length -2 && !CanShowSharePage() )
            {
                return true;
            }

            return false;
        }

        return true;
    }

    private bool CanShowSharePage()
    {
		return true;
    }

    void Update()
    {
        if (InputUtility.IsBackDown)
        {
            OnButton("Prev");
        }

        // A click only leaves when multi-touch is disabled and the pointer is not over the menu.
        if (Input.GetMouseButtonDown(0) && !Input.multiTouchEnabled && !MenuManager.Instance.IsMouseOverMenu)
        {
			MenuManager.Instance.GotoMenu("MainMenu");
		}
    }
}
