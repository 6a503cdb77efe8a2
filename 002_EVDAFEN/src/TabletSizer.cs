using UnityEngine;
using EVDAFEN;

/// <summary>
/// Attach this to anythning to resize it for tablets (smaller).
/// Makes it easier to click (relativly larger).
/// </summary>

public class TabletSizer : MonoBehaviour
{
	
	[SerializeField]private float _scaleAmount = 0.7f;
	
	// Use this for initialization
	void Awake ()
	{
		// On tablets only, the prefab scale is replaced by a uniform _scaleAmount, 0.7 by default.
		if (DeviceInfo.IsDeviceTablet)
		{
			transform.localScale = Vector3.one*_scaleAmount;
		}
	
	}
	
}
