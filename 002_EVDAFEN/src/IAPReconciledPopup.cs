using UnityEngine;
using System.Collections.Generic;
using EVDAFEN;
using Quaravel;

/// <summary>
/// Shows the total tokens granted by purchases that were restored; one open at a time.
/// </summary>
public class IAPReconciledPopup : Popup {

	#region Inspector Vars
	[SerializeField] private DynamicFont _reasonText;
	[SerializeField] private tk2dTextMesh _amountText;
	#endregion

	#region Private static Vars
	private static Async _showingPopupAsr = null;
	#endregion

	#region Public static Methods
	public static Async Show(IcyTowerClassicProduct pProduct)
	{
		// While one is open, further calls get the same Async and their products are not shown.
		if (_showingPopupAsr != null)
		{
			Debug.LogWarning("Busy showing other reconciled IAP popup when trying to show");
			return _showingPopupAsr;
		}
		
		// Show popup
		IAPReconciledPopup popup = InstantiatePopup();
		popup.Setup(pProduct);
		
		// Handle async
		_showingPopupAsr = new Async();
		
		return _showingPopupAsr;
	}

	public static Async Show(List<IcyTowerClassicProduct> pProducts)
	{
		if (_showingPopupAsr != null)
		{
			Debug.LogWarning("Busy showing other reconciled IAP popup when trying to show");
			return _showingPopupAsr;
		}

		// Show popup
		IAPReconciledPopup popup = InstantiatePopup();
		popup.Setup(pProducts);

		// Handle async
		_showingPopupAsr = new Async();

		return _showingPopupAsr;
	}
	#endregion

	#region Private static Methods
	private static IAPReconciledPopup InstantiatePopup()
	{
		// Load prefab from path
		GameObject popupPrefab = Instantiate(
			Resources.Load("Prefabs/IAPReconciledPopup")) 
				as GameObject;

		// Move the popup off-screen, pop-up's position doesn't matter, hide doesn't need to move it back.
		IAPReconciledPopup popup = popupPrefab.GetComponent<IAPReconciledPopup>();
		popup.transform.position = new Vector3(-50,0,0);
		popup.TweenIn();
		popup.ShowBlockers();

		return popup;
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// A single product is wrapped in a list so both entry points share one layout path.
	/// </summary>
	private void Setup(IcyTowerClassicProduct pProduct)
	{
		// Convert to list and call Setup()
		var products = new List<IcyTowerClassicProduct>();
		products.Add(pProduct);
		Setup (products);
	}

	private void Setup(List<IcyTowerClassicProduct> pProducts)
	{
		// Sums tokens across all products, e.g. 100 and 250 show as 350.
		int totalTokensToGive = 0;
		for(int i=0; i < pProducts.Count; i++)
		{
			totalTokensToGive += pProducts[i].tokens;
		}

		// Localised message takes the total and is wrapped to the text's configured width.
		_reasonText.Text = "iap.reconcile.success".Localise(totalTokensToGive).WordWrap(_reasonText.GetTextMesh(), _reasonText.WrapWidth);
		_amountText.text = totalTokensToGive.ToString();
	}
	#endregion

	#region Public overridden Methods
	public override void HitTransform(Transform pTransform)
	{
		Hide();
		
		// Continue
		if (_showingPopupAsr == null)
		{
			Debug.LogWarning("Async object is null when finished");
			return;
		}
		
		// Detached before Complete so the handler can show the popup again.
		Async completeHandle = _showingPopupAsr; 
		_showingPopupAsr = null;
		completeHandle.Complete();   // This should be last because maybe the async will do something with the message we are currently in.
		
		base.HitTransform(pTransform);
	}
	#endregion
}
