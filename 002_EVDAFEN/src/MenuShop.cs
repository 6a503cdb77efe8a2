/*
 * Shows token packs sold for real money, turns taps into purchases through the in-app purchasing
 * service, and credits tokens only after Quaravel verifies the receipt. OnEnable asks Quaravel
 * whether payments are available, caches the answer for UpdateTokenButtons and InitiatePurchase,
 * and refreshes the Quaravel panel, which shows a connect, upgrade or level-up reward depending on
 * account state. Update hands each mouse release to Tap, which raycasts to find the pack hit, and
 * leaves for ReturnMenu on the back button or a press outside the menu. Once the loading screen is
 * raised, each purchase callback path ends in DisableLoaderAndReturnToMenu. The static
 * TryReconcilePurchases settles receipts left unverified and credits the verified ones.
 */
using System;
using Quaravel;
using UnityEngine;
using Quaravel.Localisation;
using Quaravel.JSON;
using System.Collections.Generic;
using EVDAFEN;

public class MenuShop : MonoBehaviour
{
	const int MAX_LEVEL = 5;
	/// <summary>
	/// Last level-plus-progress value shown, e.g. level 2 with progress 0.4 is 2.4;
	/// UpdateQuaravelButton returns early when the new value matches so the panel is not rebuilt.
	/// </summary>
	float currentXP = -1;
	public GameObject TokenPackSmall;
	public GameObject TokenPackMedium;
	public GameObject TokenPackLarge;
	public GameObject TokenPackMassive;
	public GameObject TokenPackQuaravel;
	
	public QuaravelProgressBar ProgressBar;
	public DynamicFont ProgressBarText;
	public DynamicFont NoProgressBarText;
	public tk2dTextMesh QuaravelTokenCount;
	
	public GameController Game;
	public TextButtonList ButtonList;

	//set by hand
	//where the menu should go when the back button is pressed
	public string ReturnMenu;
	
	MenuCamera _camera;
	MenuSettings _menuSettings;
	/// <summary>
	/// Written only by the OnEnable callback; until the first answer arrives it stays false, so
	/// InitiatePurchase refuses any tap made before then.
	/// </summary>
	bool _cachedPurchaseAvailability = false;

	void Start()
	{
		ButtonList.AddMenuButton("Back", LocalisationManager.Instance.GetTextValue("gn.back"), ReturnMenu);
	}

	/// <summary>
	/// Looked up lazily and cached; while no MenuCamera exists the search repeats on each access,
	/// and Update reads this every frame.
	/// </summary>
	MenuCamera Camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = (MenuCamera)FindObjectOfType(typeof(MenuCamera));
			}
			return _camera;
		}
	}

	MenuSettings MenuSettings
	{
		get
		{
			if (_menuSettings == null)
			{
				// Loaded from a Resources asset named "MenuSettings" on first use; Tap needs its
				// MenuLayers mask.
				_menuSettings = (MenuSettings)Resources.Load("MenuSettings", typeof(MenuSettings));
			}
			return _menuSettings;
		}
	}

	void OnEnable()
	{

		// The answer may arrive after the menu is hidden, which is why UpdateTokenButtons checks
		// activeSelf before touching the labels.
		QuaravelManager.Instance.Connection.Payments.IsPaymentsAvailable().Wait(delegate(bool pServiceAvailable) {
			_cachedPurchaseAvailability = pServiceAvailable;
			UpdateTokenButtons();
		});

		UpdateQuaravelButton();
	}

	void UpdateTokenButtons()
	{
		if (!gameObject.activeSelf) {
			return;
		}
		// With payments available each pack shows its store price; otherwise the labels read the
		// localised "gn.disabled" text, and taps on the packs still reach InitiatePurchase, which
		// refuses them.
		if (_cachedPurchaseAvailability != false) {
			TokenPackSmall.GetComponentInChildren<DynamicFont>().Text = IcyTowerClassicProduct.TokenPackSmall.Price;
			TokenPackMedium.GetComponentInChildren<DynamicFont>().Text = IcyTowerClassicProduct.TokenPackMedium.Price;
			TokenPackLarge.GetComponentInChildren<DynamicFont>().Text = IcyTowerClassicProduct.TokenPackLarge.Price;
			TokenPackMassive.GetComponentInChildren<DynamicFont>().Text = IcyTowerClassicProduct.TokenPackMassive.Price;
		}
		else {
			Debug.LogWarning("Payments service unavailable, disabling shop buttons");
			TokenPackSmall.GetComponentInChildren<DynamicFont>().Text = LocalisationManager.Instance.GetTextValue("gn.disabled");
			TokenPackMedium.GetComponentInChildren<DynamicFont>().Text = LocalisationManager.Instance.GetTextValue("gn.disabled");
			TokenPackLarge.GetComponentInChildren<DynamicFont>().Text = LocalisationManager.Instance.GetTextValue("gn.disabled");
			TokenPackMassive.GetComponentInChildren<DynamicFont>().Text = LocalisationManager.Instance.GetTextValue("gn.disabled");
		}
	}
	
	void Update()
	{
		if (Camera != null)
		{
			if (Input.GetMouseButtonUp(0))
			{
				Tap();
			}
		}

		//back button or a tap outside the menu returns to the previous menu
		if (EVDAFEN.InputUtility.IsBackDown || Input.GetMouseButtonDown(0) && !MenuManager.Instance.IsMouseOverMenu)
		{
			// && binds tighter than ||, so this fires on the back button, or on a press that is
			// not over the menu.
			MenuManager.Instance.GotoMenu(ReturnMenu);
		}
	}

	void UpdateQuaravelButton()
	{
		// Three panel states: not authorised shows the connect reward, an unverified account shows
		// the upgrade reward, and any other account shows level progress.
		if (QuaravelManager.Instance.IsAuthorized)
		{
			if (QuaravelManager.Instance.UserInfo != null && QuaravelManager.Instance.UserInfo.AccountType == UserAccountType.Unverified)
			{
				NoProgressBarText.SetNewLocalisedKey("shop.quaravel.upgrade");
				NoProgressBarText.gameObject.SetActive(true);
				ProgressBarText.gameObject.SetActive(false);
				ProgressBar.gameObject.SetActive(false);
				int upgradeSimpleReward = CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardUpgrade;
				// The reward is also stored on QuaravelManager as well as shown.
				QuaravelManager.Instance.UpgradeAccountBonus = upgradeSimpleReward;
				QuaravelTokenCount.text = "" + upgradeSimpleReward;
			}
			else
			{

				// Combines level and progress into one number, e.g. level 3 at 0.25 progress gives
				// 3.25, so a change in either one triggers a redraw.
				float xp = (QuaravelManager.Instance != null && QuaravelManager.Instance.UserInfo != null) ? (QuaravelManager.Instance.UserInfo.ReputationLevel + QuaravelManager.Instance.UserInfo.ProgressToNextLevel) : -1;
				if (xp == currentXP) {
					return;
				}

				// Below MAX_LEVEL the bar shows progress toward level + 1 and the reward for
				// reaching it: level 1 shows Lvl2, 2 shows Lvl3, 3 shows Lvl4, and every other
				// level below 5 falls to Lvl5. At MAX_LEVEL or above the bar is hidden, the chat
				// text shows and the count is blanked.
				if (QuaravelManager.Instance.UserInfo.ReputationLevel < MAX_LEVEL)
				{
					ProgressBarText.Text = LocalisationManager.Instance.GetTextValue("shop.quaravel.levelup", QuaravelManager.Instance.UserInfo.ReputationLevel + 1);
					ProgressBar.Progress = QuaravelManager.Instance.UserInfo.ProgressToNextLevel;
					NoProgressBarText.gameObject.SetActive(false);
					ProgressBarText.gameObject.SetActive(true);
					ProgressBar.gameObject.SetActive(true);

					if (QuaravelManager.Instance.UserInfo.ReputationLevel == 1)
					{
						QuaravelTokenCount.text = "" + CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardLvl2;
					}
					else if (QuaravelManager.Instance.UserInfo.ReputationLevel == 2)
					{
						QuaravelTokenCount.text = "" + CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardLvl3;
					}
					else if (QuaravelManager.Instance.UserInfo.ReputationLevel == 3)
					{
						QuaravelTokenCount.text = "" + CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardLvl4;
					}
					else
					{
						QuaravelTokenCount.text = "" + CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardLvl5;
					}
				}
				else
				{
					NoProgressBarText.Text = LocalisationManager.Instance.GetTextValue("shop.quaravel.chat");
					NoProgressBarText.gameObject.SetActive(true);
					ProgressBarText.gameObject.SetActive(false);
					ProgressBar.gameObject.SetActive(false);
					QuaravelTokenCount.text = "";
				}

				currentXP = xp;
			}
		}
		else
		{
			//enable "Connect" button, disable the other two
			NoProgressBarText.gameObject.SetActive(true);
			ProgressBarText.gameObject.SetActive(false);
			ProgressBar.gameObject.SetActive(false);
			int connectReward = CustomBuildVariables<IcyTowerClassicCustomBuildVariables>.Instance.GoalsRewardConnect;
			// The build-variable reward is the default, replaced by the "coins" value when the
			// engagement response contains one; the label is written only inside this callback, so
			// it keeps its old text until the request answers.
			QuaravelManager.Instance.Connection.Analytics.RequestGameEngagement("connectReward", new Dictionary<string, object>()).Wait(pResult => {
				if (pResult.ContainsKey("coins")) {
					connectReward = int.Parse(pResult["coins"].ToString());
				}

				QuaravelManager.Instance.ConnectToQuaravelBonus = connectReward;
				QuaravelTokenCount.text = "" + connectReward;
			});
		}
	}
	
	void Tap()
	{
		Ray ray = Camera.Camera.ScreenPointToRay(Input.mousePosition);
		
		bool wasHit;
		RaycastHit hit;
		
		// On Android and iPhone a missed ray is retried as a sphere cast of radius 0.15, which
		// widens the hit area for touches.
		wasHit = Physics.Raycast(ray, out hit, float.PositiveInfinity, (int)MenuSettings.MenuLayers);
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (!wasHit)
			{
				wasHit = Physics.SphereCast(ray, 0.15f, out hit, float.PositiveInfinity, (int)MenuSettings.MenuLayers);
			}
		}
		
		if (wasHit)
		{
			// The hit object must be the pack object itself, and the Quaravel pack opens the
			// Quaravel flow instead of a purchase.
			if (hit.transform == TokenPackSmall.transform)
			{
				InitiatePurchase(IcyTowerClassicProduct.TokenPackSmall);
			}
			else if (hit.transform == TokenPackMedium.transform)
			{
				InitiatePurchase(IcyTowerClassicProduct.TokenPackMedium);
			}
			else if (hit.transform == TokenPackLarge.transform)
			{
				InitiatePurchase(IcyTowerClassicProduct.TokenPackLarge);
			}
			else if (hit.transform == TokenPackMassive.transform)
			{
				InitiatePurchase(IcyTowerClassicProduct.TokenPackMassive);
			}
			else if (hit.transform == TokenPackQuaravel.transform)
			{
				OnQuaravel();
			}
		}
	}

	// <summary>
	// Called when the user wants to buy tokens with real money
	// </summary>
	void InitiatePurchase(IcyTowerClassicProduct product) {
		// Needs both a registered purchasing service and the cached availability; availability is
		// then asked again before the store opens.
		if (Services.GetService<IInAppPurchasingService>() != null && _cachedPurchaseAvailability) {
			if (Game != null) {
				// Prevent the game from automatically pausing if the app is paused
				// as the purchase fun is most likely launching the app on the user's phone
				Game.ShouldPauseOnApplicationPause = false;
			}

			QuaravelLoadingScreen loader = FindObjectOfType<QuaravelLoadingScreen>();
			if (loader != null) {
				loader.Loading = true;
			}

			QuaravelManager.Instance.Connection.Payments.IsPaymentsAvailable().Wait(delegate(bool pPaymentsServerIsAvailable) {
				if (pPaymentsServerIsAvailable) {
					// The purchase reference comes from the signed-in user, or is null when no
					// user info is loaded.
					string purchaseReference = QuaravelManager.Instance.UserInfo == null ? null : QuaravelManager.Instance.UserInfo.GoogleDeveloperPayload();
					Services.GetService<IInAppPurchasingService>().Purchase(product.SKU, purchaseReference).Wait(delegate(InAppPurchaseResult result) {
						if (result.State == InAppPurchaseState.Succeeded) {
							QuaravelManager.Instance.Connection.Payments.ProcessGoogleIAPReceipt(result.JSONData, result.Signature, result.GoogleBillingVersion, result.Price, result.CurrencyCode, false).Wait(delegate(ReceiptVerificationResult pVerifyResult) {
								// On success the product is marked verified, tokens are credited
								// and only then is the SKU consumed; Failed marks it unverified
								// and consumes it without credit; Error shows the error popup and
								// neither marks nor consumes it.
								if (pVerifyResult == ReceiptVerificationResult.Succeeded) {
									Services.GetService<IInAppPurchasingService>().SetProductVerificationStatus(result, true);
									Debug.Log("Purchasing " + product.SKU + ": Success");
									HardCurrencyManager.Instance.Earn(product.tokens);
									Services.GetService<IInAppPurchasingService>().Consume(product.SKU);
								}
								else if (pVerifyResult == ReceiptVerificationResult.Failed) {
									// Inform the user that they probably have some double purchases
									// that need to be refunded
									Services.GetService<IInAppPurchasingService>().SetProductVerificationStatus(result, false);
									Services.GetService<IInAppPurchasingService>().Consume(product.SKU);
									IAPCheatPopup.Show();
								}
								else if (pVerifyResult == ReceiptVerificationResult.Error) {
									ShowIAPErrorPopup();
								}
								DisableLoaderAndReturnToMenu(loader);
							});
						}
						else {
							Debug.LogError("Purchasing " + product.SKU + ": " + result.State);
							DisableLoaderAndReturnToMenu(loader);
						}
					});
				} else {
					Debug.LogError("Payment server not available");
					DisableLoaderAndReturnToMenu(loader);
				}
			});
		} else {
			Debug.LogError("IAP service not available");
		}
	}

	/// <summary>
	/// The popup completes asyncResult, which triggers a reconcile attempt; a false result, meaning
	/// some receipt still errored, shows the popup again, while true or null ends the loop.
	/// </summary>
	static void ShowIAPErrorPopup() {
		Quaravel.Async asyncResult = new Quaravel.Async();
		IAPErrorPopup.Show(new Quaravel.Async(), asyncResult);
		asyncResult.Wait(delegate {
			MenuShop.TryReconcilePurchases().Wait(delegate(bool? pWasSuccess) {
				if (pWasSuccess.HasValue && pWasSuccess == false) {
					ShowIAPErrorPopup();
				}
			});
		});
	}

	/// <summary>
	/// Undoes the setup in InitiatePurchase: hides the loader, restores pausing on application
	/// pause, pauses the game and returns to ReturnMenu.
	/// </summary>
	void DisableLoaderAndReturnToMenu(QuaravelLoadingScreen pLoader) {
		if (pLoader != null) {
				pLoader.Loading = false;
			}
		if (Game != null) {
			Game.ShouldPauseOnApplicationPause = true;
			Game.Pause();
		}
		MenuManager.Instance.GotoMenu(ReturnMenu);
	}

	/// <summary>
	/// Mirrors the panel states; after connecting or upgrading, the "Shop" menu is opened again
	/// regardless of the result.
	/// </summary>
	void OnQuaravel()
	{
		if (!QuaravelManager.Instance.IsAuthorized)
		{
			QuaravelManager.Instance.Connect().Wait(delegate(AuthorizationResult result) {
				MenuManager.Instance.GotoMenu("Shop");
			});
		}
		else if (QuaravelManager.Instance.UserInfo != null && QuaravelManager.Instance.UserInfo.AccountType == UserAccountType.Unverified)
		{
			QuaravelManager.Instance.UpgradeSimpleSignupAccount().Wait(delegate(SimpleSignupUpgradeResult pResult) {
				MenuManager.Instance.GotoMenu("Shop");
			});
		}
		else {
			QuaravelManager.Instance.OpenQuaravel();
		}
	}

	/// <summary>
	/// Completes with null when the service is missing, uninitialised or nothing is unreconciled,
	/// false when any attempt returned Error, and true otherwise. Each SKU is read from the
	/// receipt's "productId". A verified SKU with no matching product is marked but neither
	/// consumed nor credited. Tokens are credited only after the reconciled popup completes, while
	/// the result completes at once, so callers may see it before the balance changes.
	/// </summary>
	public static Async<bool?> TryReconcilePurchases() {
		IInAppPurchasingService iapService = Services.GetService<IInAppPurchasingService>();
		if (iapService == null || !iapService.IsInitialized) {
			return Async<bool?>.MakePrecompleted(null);
		}
		Async<bool?> resultAsync = new Async<bool?>();
		PaymentManager paymentsService = QuaravelManager.Instance.Connection.Payments;
		if (paymentsService.HasUnreconciledProducts) {
			paymentsService.ReconcileGoogleIAPProducts().Wait(delegate(List<ReconcileGoogleIAPProductAttempt> pReconcileAttempts) {
				List<IcyTowerClassicProduct> succeededReconciledProducts = new List<IcyTowerClassicProduct>();
				bool wasSuccess = true;
				for (int i = 0; i < pReconcileAttempts.Count; ++i) {
					JValue responseJSON = JValue.Parse(pReconcileAttempts[i].JSONData);
					string sku = responseJSON["productId"].ToString();
					if (pReconcileAttempts[i].Result == ReceiptVerificationResult.Succeeded) {
						iapService.SetProductVerificationStatus(sku, true);
						IcyTowerClassicProduct product = IcyTowerClassicProduct.GetProduct(sku);
						if (product != null) {
							iapService.Consume(sku);
							succeededReconciledProducts.Add(product);
						}
					}
					else if (pReconcileAttempts[i].Result == ReceiptVerificationResult.Failed) {
						iapService.SetProductVerificationStatus(sku, false);
						iapService.Consume(sku);
					}
					else if (pReconcileAttempts[i].Result == ReceiptVerificationResult.Error) {
						wasSuccess = false;
					}
				}
				if (succeededReconciledProducts.Count > 0) {
					IAPReconciledPopup.Show(succeededReconciledProducts).Wait(delegate {
						foreach (IcyTowerClassicProduct successfulProduct in succeededReconciledProducts) {
							HardCurrencyManager.Instance.Earn(successfulProduct.tokens);
						}
					});
				}
				resultAsync.Complete(wasSuccess);
			});
		}
		else {
			resultAsync.Complete(null);
		}
		return resultAsync;
	}
}
