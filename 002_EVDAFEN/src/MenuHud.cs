/*
 * Chooses which touch controls the gameplay HUD shows from the active profile's control method
 * each time it is enabled, and places the movement slider and jump button on the side that method
 * asks for. In joystick mode only the fullscreen jump control is shown; in other modes both
 * controls are shown and positioned. Update pauses the game on pause input.
 */
using UnityEngine;
using EVDAFEN;

public class MenuHud : MonoBehaviour
{
    /// <summary>
    /// Local x positions for the controls on each side; only the movement control has separate
    /// tablet values.
    /// </summary>
    [System.Serializable]
    public class ControlPositionData
    {
        public float MovementLeftPosition;
        public float MovementLeftPositionTablet;
        public float MovementRightPosition;
        public float MovementRightPositionTablet;
        public float JumpLeftPosition;
        public float JumpRightPosition;
    }

    public GameController Game;
    public TouchControlButton JumpControls;
    public TouchControlButton FullscreenJumpControls;
    public TouchControlSlider MovementControls;

    public Transform LeftControlContainer;
    public Transform RightControlContainer;

    public ControlPositionData ControlPositioning;

    void OnEnable()
    {
        var profile = EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile;

        if( profile.PreferredControlMethod == GameConstants.ControlMethods.Joystick )
        {
            // Joystick fullscreen mode
            MovementControls.gameObject.SetActive(false);
            JumpControls.gameObject.SetActive(false);
            FullscreenJumpControls.gameObject.SetActive(true);
        }
        else
        {
            // Normal double joystick mode
            MovementControls.gameObject.SetActive(true);
            JumpControls.gameObject.SetActive(true);
            FullscreenJumpControls.gameObject.SetActive(false);

            SetupTouchControlPositions();
        }
    }

    private void SetupTouchControlPositions()
    {
        var pref = EVDAFEN.PlayerProfileRegistry.Instance.ActiveProfile.PreferredControlMethod;
        // Touch_Right puts movement on the right and jump on the left; every other non-joystick
        // method gets the mirrored layout.
        var right = pref == GameConstants.ControlMethods.Touch_Right;

        // The local positions are read before reparenting because setting transform.parent keeps
        // the world position and so changes localPosition; writing the saved vectors back with a
        // new x keeps each control's original local y and z.
        var mTrans = MovementControls.transform.localPosition;
        var jTrans = JumpControls.transform.localPosition;

        if( right )
        {
            MovementControls.transform.parent = RightControlContainer;
            JumpControls.transform.parent = LeftControlContainer;

            // Update touch controls to reflect the new positions
            mTrans.x = DeviceInfo.IsDeviceTablet ? ControlPositioning.MovementRightPositionTablet : ControlPositioning.MovementRightPosition;
            jTrans.x = ControlPositioning.JumpLeftPosition;
        }
        else // Left 
        {
            MovementControls.transform.parent = LeftControlContainer;
            JumpControls.transform.parent = RightControlContainer;

            // Update touch controls to reflect the new positions
            mTrans.x = DeviceInfo.IsDeviceTablet ? ControlPositioning.MovementLeftPositionTablet : ControlPositioning.MovementLeftPosition;
            jTrans.x = ControlPositioning.JumpRightPosition;
        }

        MovementControls.transform.localPosition = mTrans;
        JumpControls.transform.localPosition = jTrans;
    }

    void Update()
    {
        if (EVDAFEN.InputUtility.IsPauseDown)
        {
            Game.Pause();
        }
    }
}
