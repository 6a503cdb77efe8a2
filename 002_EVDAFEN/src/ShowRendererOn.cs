/*
 * Runs the same platform and input tests as SetActiveOn, but in Awake, and only enables or
 * disables the Renderer. The object and its scripts keep running whether or not it is visible.
 */
using UnityEngine;

public class ShowRendererOn : MonoBehaviour 
{
	public enum ShowOn
	{
		MultiTouchEnabled,
		MultiTouchDisabled,
		HandheldDevice,
        iPhone,
        Android,
		Computer,
        Mac,
        Windows,
        Linux,
		WebPlayer
	}
	
	public ShowOn Type;
	
	/// <summary>
	/// Awake runs before the first frame renders, so a renderer that should be hidden is already
	/// off then.
	/// </summary>
	void Awake () 
	{
		bool show = false;
		switch (Type)
		{
		case ShowOn.MultiTouchEnabled:
			// The multi-touch cases copy the flag directly, so show is true exactly when
			// Input.multiTouchEnabled is true.
			show = Input.multiTouchEnabled;
			break;
		case ShowOn.MultiTouchDisabled:
			show = !Input.multiTouchEnabled;
			break;
		case ShowOn.HandheldDevice:
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				show = true;
			if(Application.platform == RuntimePlatform.Android)
				show = true;
			break;
        case ShowOn.iPhone:
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                show = true;
            break;
        case ShowOn.Android:
            if (Application.platform == RuntimePlatform.Android)
                show = true;
            break;
		// Computer counts the Mac, Windows and Linux standalone players and the Mac and Windows
		// web players.
		case ShowOn.Computer:
			if(Application.platform == RuntimePlatform.OSXPlayer)
				show = true;
			if(Application.platform == RuntimePlatform.WindowsPlayer)
				show = true;
			if(Application.platform == RuntimePlatform.OSXWebPlayer)
				show = true;
			if(Application.platform == RuntimePlatform.WindowsWebPlayer)
				show = true;
			if(Application.platform == RuntimePlatform.LinuxPlayer)
				show = true;
			break;
        case ShowOn.Mac:
            if (Application.platform == RuntimePlatform.OSXPlayer)
                show = true;
            if (Application.platform == RuntimePlatform.OSXWebPlayer)
                show = true;
            break;
        case ShowOn.Windows:
            if (Application.platform == RuntimePlatform.WindowsPlayer)
                show = true;
            if (Application.platform == RuntimePlatform.WindowsWebPlayer)
                show = true;
            break;
        case ShowOn.Linux:
            if (Application.platform == RuntimePlatform.LinuxPlayer)
                show = true;
            break;
		case ShowOn.WebPlayer:
			if(Application.platform == RuntimePlatform.OSXWebPlayer)
				show = true;
			if(Application.platform == RuntimePlatform.WindowsWebPlayer)
				show = true;
			break;
		}
		
		// Objects without a Renderer are left unchanged, and nothing reapplies this choice after
		// Awake.
		if(GetComponent<Renderer>() != null)
			GetComponent<Renderer>().enabled = show;
	}
}
