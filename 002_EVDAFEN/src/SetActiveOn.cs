/*
 * Decides once, in Start, whether this object should exist on the current platform or input setup,
 * then activates or deactivates it. Start runs only once, so reactivating the object later does
 * not recheck the condition.
 */
using UnityEngine;

public class SetActiveOn : MonoBehaviour 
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
		WebPlayer,
		Twitter_Share,
		Facebook_Share
	}
	
	public ShowOn Type;
	
	void Start () 
	{
		bool show = false;
		// show starts false, so any case whose checks fail leaves the object inactive.
		// Twitter_Share always leaves it inactive.
		switch (Type)
		{
		case ShowOn.MultiTouchEnabled:
			if(Input.multiTouchEnabled)
			{
				show = true;
			}
			break;
		case ShowOn.MultiTouchDisabled:
			if(!Input.multiTouchEnabled)
			{
				show = true;
			}
			break;
		// Handheld means only the iPhone or Android player.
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
		// Computer covers the Mac, Windows and Linux standalone players plus the Mac and Windows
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
		case ShowOn.Facebook_Share:
		{
			// Facebook_Share needs no check and always keeps the object active.
			show = true;
			break;
		}
		case ShowOn.Twitter_Share:
		{
			break;
		}
		}
		
		// Deactivating here also stops this object's children and other components from updating.
		gameObject.SetActive(show);
	}
}
