/*
 * Split button whose value label shows the localised yes or no text for a flag that each click
 * flips; the label refreshes on Start and whenever IsChecked is set.
 */
using UnityEngine;

public class MenuToggleButton : MenuSplitButton 
{
	//Properties
	private bool _checked;
	public bool IsChecked
	{ get { return _checked; } set { _checked = value; UpdateCheckStatus(); } }

	//Functions
	new void Start()
	{
		UpdateCheckStatus();
	}
	
	public override void OnClick()
	{
		base.OnClick();
		
		_checked = !_checked;
		
		UpdateCheckStatus();
	}
	
	private void UpdateCheckStatus()
	{
		ValueLabel = (Quaravel.Localisation.LocalisationManager.Instance.GetTextValue(_checked ? "gn.yes" : "gn.no") as string);
	}
}
