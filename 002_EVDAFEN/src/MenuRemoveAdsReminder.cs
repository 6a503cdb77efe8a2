/*
 * Offers a purchase prompt; the close button, the back key or a successful purchase closes it by
 * running the static CloseCallback once.
 */
using EVDAFEN;
using UnityEngine;

public class MenuRemoveAdsReminder : MonoBehaviour {
	public static System.Action CloseCallback;

	private bool _isActive = true;

	void Start() {
		_isActive = true;
	}

	void OnEnable() {

	}

	void OnDisable() {

	}

	void OnCloseButton() {
		CloseMenu();
	}

	void OnAdButton() {
		if (!_isActive)
			return;

		// Blocks repeat taps and closing until the purchase reports back.
		_isActive = false;

		GameObject storeLoader = (GameObject)Instantiate(Resources.Load("Menu/StoreLoader", typeof(GameObject)));
		ItcPurchases.Instance.Purchase("com.belvotor.icytowerclassic.removeads", (pOk) => {
			_isActive = true;
			Destroy(storeLoader);

			if (pOk)
				CloseMenu();
		});
	}

	void Update() {
		if (InputUtility.IsBackDown)
			CloseMenu();
	}

	private void CloseMenu() {

		if (!_isActive)
			return;

		if (CloseCallback != null) {
			// Cleared before the call, so later closes do nothing.
			System.Action cb = CloseCallback;
			CloseCallback = null;
			cb();
		}

	}
}
