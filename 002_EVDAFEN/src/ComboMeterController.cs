/*
 * Shows a combo countdown. StartCountDown fills the meter to 100, and each fixed step drains one.
 * At zero the player is told the combo timed out, but StopCountDown empties the meter without that
 * call.
 */
using UnityEngine;
using EVDAFEN;

public class ComboMeterController : MonoBehaviour
{
    public GameObject ComboNumberObject;
    public GameObject ComboMaskObject;
    public tk2dTextMesh FloorCounter;
    public GameController Game;
    int _meterLevel;

	// Use this for initialization
	void Start ()
	{
	    Restart();
	}
	
	public void Restart () {
	    _meterLevel = 0;
	}
    
    void FixedUpdate()
    {
        if (_meterLevel > 0)
        {
            _meterLevel--;

            if (_meterLevel == 0)
            {
                Game.Player.OnComboMeterTimeOut();
            }
        }

        // A full meter gives the mask a Y scale of 0, and a level of 40 gives 0.6.
        ComboMaskObject.transform.localScale = new Vector3(1, 1-(_meterLevel / (float)100), 1);

        ComboNumberObject.SetActive(_meterLevel > 0);

        FloorCounter.text = Game.Player.CurrentCombo.ToString();
        FloorCounter.Commit();
    }

    public void StartCountDown()
    {
        _meterLevel = 100;
    }

    public void StopCountDown()
    {
        _meterLevel = 0;
    }
}
