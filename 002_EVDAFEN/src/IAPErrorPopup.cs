using UnityEngine;
using EVDAFEN;
using Quaravel;

/// <summary>
/// Purchase error popup with a wait-until-later path and an optional try-again path.
/// </summary>
public class IAPErrorPopup : Popup {

	#region Inspector Vars
	[SerializeField] private Transform _tryAgainButtonCollider;
	#endregion
	
	#region Private static Vars
	private static Async _showingPopupAsr = null;
	private static Async _tryAgainAsync = null;
	#endregion

	#region Public static Methods
	public static void Show(Async pWaitUntilLaterCallback, Async pOnTryAgainCallback)
	{
		if (_showingPopupAsr != null)
		{
			Debug.LogWarning("Busy showing other error IAP popup when trying to show");

			// Complete before Async gets gc'ed
			if (pWaitUntilLaterCallback != null)
			{
				// The rejected caller's Async is completed so its waiter does not hang forever.
				pWaitUntilLaterCallback.Complete();
			}
			return;
		}


		// Show popup
		// Load prefab from path
		GameObject popupPrefab = Instantiate(
			Resources.Load("Prefabs/IAPErrorPopup")) 
				as GameObject;
		
		// Move the popup off-screen, pop-up's position doesn't matter, hide doesn't need to move it back.
		IAPErrorPopup popup = popupPrefab.GetComponent<IAPErrorPopup>();
		popup.transform.position = new Vector3(-50,0,0);
		popup.TweenIn();
		popup.ShowBlockers();
		_tryAgainAsync = pOnTryAgainCallback;
		_showingPopupAsr = pWaitUntilLaterCallback;
	}
	#endregion

	#region Public overridden Methods
	public override void HitTransform(Transform pTransform)
	{
		Hide();

		//Continue
		if (_showingPopupAsr == null)
		{
			Debug.LogWarning("Async object is null when finished");
			return;
		}

		// Both statics are cleared before either callback runs, so a callback may show this popup
		// again.
		Async tryAgainHandle = _tryAgainAsync;
		_tryAgainAsync = null;

		Async completeHandle = _showingPopupAsr; 
		_showingPopupAsr = null;

		// Either complete the async callback or sign in again and complete the try again
		if (pTransform == _tryAgainButtonCollider)
		{
			if (tryAgainHandle != null)
			{
				tryAgainHandle.Complete();
			}
		}
		else
		{
			// Complete
			completeHandle.Complete();  // This should be last because maybe the async will do something with the message we are currently in.
		}

		base.HitTransform(pTransform);
	}

	#endregion
}
