/*
 * Shows the PC tutorial on desktop and the device tutorial everywhere else. All three start
 * hidden, and GameStick is never shown here.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    public GameObject Device;
    public GameObject PC;
    public GameObject GameStick;

    private void Start()
    {
        Device.SetActive(false);
        PC.SetActive(false);
        GameStick.SetActive(false);

        if(EVDAFEN.DeviceInfo.IsDeviceDesktop)
        {
            PC.SetActive(true);
        }
        else
        {
            Device.SetActive(true);
        }
    }
}
