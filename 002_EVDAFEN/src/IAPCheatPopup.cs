using UnityEngine;
using EVDAFEN;
using Quaravel;

/// <summary>
/// Tampering warning popup; only one can be open at a time and callers wait on the returned Async.
/// </summary>
public class IAPCheatPopup : Popup {

	#region Private static Vars
	private static Async _showingPopupAsr = null;
	#endregion

	#region Public static Methods
	public static Async Show()
	{
		// A second request gets the Async of the popup already showing rather than stacking
		// another.
		if (_showingPopupAsr != null)
		{
			Debug.LogWarning("Busy showing other reconciled IAP popup when trying to show");
			return _showingPopupAsr;
		}

		InstantiatePopup();
		_showingPopupAsr = new Async();

		return _showingPopupAsr;
	}
	#endregion


	#region Private static Methods
	private static IAPCheatPopup InstantiatePopup()
	{
		// Load prefab from path
		GameObject popupPrefab = Instantiate(
			Resources.Load("Prefabs/IAPCheatPopup")) 
				as GameObject;
		
		// Move the popup off-screen, pop-up's position doesn't matter, hide doesn't need to move it back.
		IAPCheatPopup popup = popupPrefab.GetComponent<IAPCheatPopup>();
		// Placed at x=-50 so it renders away from the menus while shown.
		popup.transform.position = new Vector3(-50,0,0);
		popup.TweenIn();
		popup.ShowBlockers();

		return popup;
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

		Async completeHandle = _showingPopupAsr; 
		// Cleared before Complete so a handler can open a new popup at once.
		_showingPopupAsr = null;
		completeHandle.Complete();   // This should be last because maybe the async will do something with the message we are currently in.

		base.HitTransform(pTransform);
	}

	#endregion

}
