/*
 * Holds the highlight state of one highscore tab: when Active changes, the button's renderer is
 * shown or hidden and the child DynamicFont switches between colour indices 3 and 0, then is
 * refreshed. Start applies the initial look.
 */
using UnityEngine;

public class HighscoreCategoryButton : MonoBehaviour {

	#region Public Constants
	public const int FONT_COLOR_NORMAL = 0;
	public const int FONT_COLOR_SELECTED = 3;
	#endregion

	#region Public Members
	public EVDAFEN.HighscoreCategory HighscoreCategory;
	#endregion
	
	#region Private Members
	private bool _active = false;
	#endregion

	#region Public Properties
	public bool Active
	{
		get
		{
			return _active;
		}
		set
		{
			// Assigning the current value does nothing, so no redundant refresh happens.
			if (_active == value)
			{
				return;
			}

			_active = value;
			UpdateGFX();
		}
	}
	#endregion

	#region Monobehaviour Methods
	void Start () {
		UpdateGFX();
	}
	#endregion

	#region Private Methods
	private void UpdateGFX()
	{
		if (_active)
		{
			GetComponent<Renderer>().enabled = true;
			
			GetComponentInChildren<DynamicFont>().FontColor = FONT_COLOR_SELECTED;
		}
		else
		{
			GetComponent<Renderer>().enabled = false;
			
			GetComponentInChildren<DynamicFont>().FontColor = FONT_COLOR_NORMAL;
		}
		
		GetComponentInChildren<DynamicFont>().Refresh();
	}
	#endregion
}
