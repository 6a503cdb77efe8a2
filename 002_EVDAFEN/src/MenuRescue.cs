/*
 * Offers the player a paid continue: a countdown runs for LiveSettings.Instance.RescueTimer
 * seconds, and the player either pays tokens to be revived or the game ends. Start builds the No
 * and Yes buttons once and routes their ids through HandleButtonResponse. Each OnEnable restarts
 * the timer and places the cost label beside the Yes button. Update drains the timer and redraws
 * the clock, and when time runs out it calls Game.OnGameOver unless a rescue happened. The price
 * doubles with each rescue counted in Game.RescuesUsed, and a player without enough tokens is sent
 * to the shop instead.
 */
using EVDAFEN;
using Quaravel;
using UnityEngine;
using Quaravel.JSON;
using Quaravel.Localisation;
using System;

public class MenuRescue : MonoBehaviour
{
	const string BtnYes = "Yes";
	const string BtnNo = "No";

	public GameController Game;
	public TextButtonList ButtonList;
	public Transform ClockHand;
	public tk2dTextMesh ClockText;
	public GameObject CountdownContainer;
	public GameObject WatchingContainer;
	public DynamicFont TokenCost;
	public Transform TokenCostContainer;
	public TokenBalance TokenBalance;
	
	MenuTextButton _yesButton;
	bool _wasRescued;
	float _timeRemaining;
	int _timeSecondsLastSeen;
	bool _timerRunning;
	/// <summary>
	/// Captured in Awake so every layout pass starts from the authored placement; the right-to-left
	/// branch overwrites the label's local position, so without restoring it a later left-to-right
	/// pass would keep the mirrored offset.
	/// </summary>
	Vector3 _originalTokenCostPosition;
	Vector3 _originalTokenCostLocalPosition;
	
	void Awake()
	{
		_originalTokenCostPosition = TokenCost.transform.position;
		_originalTokenCostLocalPosition = TokenCost.transform.localPosition;
	}

	void Start()
	{
		LocalisationManager localisationManager = LocalisationManager.Instance;
		
		ButtonList.onButtonResponse += HandleButtonResponse;
		ButtonList.AddResponseButton(BtnNo, localisationManager.GetTextValue("rescue.no"));
		ButtonList.AddSpacing(0.5f);
		_yesButton = ButtonList.AddResponseButton(BtnYes, localisationManager.GetTextValue("rescue.yes"));
		
		UpdateTokenCost();
	}
	
	void UpdateTokenCost()
	{
		// OnEnable runs before Start on first activation, so the first call arrives before the Yes
		// button exists and returns here; Start then repeats the call once the button is built.
		if (_yesButton == null)
		{
			return;
		}
		TokenCost.transform.position = _originalTokenCostPosition;
		TokenCost.transform.localPosition = _originalTokenCostLocalPosition;

		TokenCost.OverrideRightToLeft = true;
		if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
		{
			// In right-to-left cultures the container sits left of the Yes button by the button's
			// rendered width plus 0.1 units, the text reads "cost x " anchored right, and the
			// label's authored local x is mirrored and pushed 10% further out.
			Vector3 position = _yesButton.transform.position + (_yesButton.GetComponent<Renderer>().bounds.size.x + 0.1f) * Vector3.left;
			position.y += 0.015f; //account for token icon height
			TokenCostContainer.position = position;
			TokenCost.Anchor = TextAnchor.MiddleRight;
			TokenCost.Alignment = TextAlignment.Right;
			TokenCost.Text = GetTokenCost() + " x ";
			TokenCost.transform.localPosition = new Vector3(-_originalTokenCostLocalPosition.x * 1.1f, _originalTokenCostLocalPosition.y, 0f);
		}
		else
		{
			TokenCost.Anchor = TextAnchor.MiddleLeft;
			TokenCost.Alignment = TextAlignment.Left;
			TokenCost.Text = " x " + GetTokenCost();
			TokenCostContainer.position = _yesButton.transform.position + (_yesButton.GetComponent<Renderer>().bounds.size.x + 0.1f) * Vector3.right;
		}

		//if the text can't fit reduce scale
		if (TokenCost.Text.Length > 7)
		{
			// Example: cost 1024 gives " x 1024", exactly 7 characters, so it keeps full scale;
			// cost 16384 gives 8 characters and drops to 0.7.
			TokenCost.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		}
		else
		{
			TokenCost.transform.localScale = Vector3.one;
		}
	}

	void OnEnable()
	{
		_timerRunning = true;
		_wasRescued = false;
		// The countdown restarts and the rescued flag clears on every enable, so each time the
		// menu is shown is a fresh offer.
		_timeRemaining = LiveSettings.Instance.RescueTimer;
		CountdownContainer.SetActive(true);
		WatchingContainer.SetActive(false);
		UpdateTokenCost();
	}
	
	void Update()
	{
		if (_timerRunning)
		{
			_timeRemaining -= Time.deltaTime;
			UpdateClockHand();

			//check time expired
			if (_timeRemaining < 0f)
			{
				// Clamping and stopping here makes the expiry branch run once; Rescue does not
				// stop the timer, so after a rescue the timer still runs out but _wasRescued
				// suppresses the game over.
				_timeRemaining = 0f;
				_timerRunning = false;
				
				if (!_wasRescued)
				{
					Game.OnGameOver();
				}
			}
		}
	}
	
	void UpdateClockHand()
	{
		// The ratio falls from 1 to 0, so the hand turns from 360 degrees back to 0 as time
		// drains.
		float itemTimeRatio = _timeRemaining / LiveSettings.Instance.RescueTimer;
		ClockHand.transform.localEulerAngles = new Vector3(0f, 0f, 360f * itemTimeRatio);
		
		// Rounding up shows 2.3 seconds as 3, and the text is only rebuilt when the whole-second
		// value changes; each change pops the digits to 1.6 scale and tweens them back to 1 over
		// 0.25 seconds.
		int timeSeconds = (int)Mathf.CeilToInt(_timeRemaining);
		if (timeSeconds != _timeSecondsLastSeen)
		{
			_timeSecondsLastSeen = timeSeconds;
			ClockText.text = TextUtility.FormatInteger(timeSeconds);
			ClockText.Commit();
			
			ClockText.transform.localScale = Vector3.one * 1.6f;
			Go.to(ClockText.transform, 0.25f, new GoTweenConfig().scale(Vector3.one));
		}
	}

	void Rescue()
	{
		_wasRescued = true;
		Game.Unpause();
		Game.RevivePlayer();
		// The lifetime count is raised before it is passed to the achievements, so the first
		// rescue ever reports 1.
		PlayerProfileRegistry.Instance.ActiveProfile.LifetimeRescuesTaken++;
		IcyTowerAchievements.Instance.RegisterUsedLifeToken(PlayerProfileRegistry.Instance.ActiveProfile.LifetimeRescuesTaken);
		LogMetrics("ContinueTaken");
	}
	
	void DeclineRescue()
	{
		// Stopping the timer first keeps Update from calling OnGameOver a second time when the
		// countdown would have expired.
		_timerRunning = false;
		Game.OnGameOver();
		Game.Unpause();
		LogMetrics("ContinueSkipped");
	}

	void LogMetrics(string pEvent)
	{
	}
	
	void HandleButtonResponse(string pId)
	{
		switch (pId)
		{
			case BtnYes:
				OnYesButton();
				break;
			case BtnNo:
				OnNoButton();
				break;
		}
	}

	void OnYesButton()
	{
		// Tokens are spent before Rescue runs; when the balance is short nothing is spent and the
		// "Shop" menu opens instead.
		if (HardCurrencyManager.Instance.Amount >= GetTokenCost())
		{
			LogMetrics("PurchaseRescue");
			HardCurrencyManager.Instance.Spend(GetTokenCost());
			Rescue();
			return;
		}
		
		LogMetrics("InsufficientTokens");
		MenuManager.Instance.GotoMenu("Shop");
	}
	
	void OnNoButton()
	{
		DeclineRescue();
	}

	int GetTokenCost()
	{
		// Cost is 2 raised to the rescues already used: 0 used costs 1, 1 costs 2, 3 cost 8.
		return (int)Math.Pow(2d, Game.RescuesUsed);
	}
}
