/*
 * Base for menu buttons that tint with pointer state: subclasses record a base colour with
 * SetOrgColor and apply tints in UpdateColor(Color). OnOver, OnDown, and OnOut or OnClick use
 * offsets 0.33, 0.66 and 0.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {

	protected Color _orgColor;
	protected int _colorDir;

	public AudioClip SndOver;
	public AudioClip sndClick;

	[HideInInspector]
	public bool IsActive = true;

	[HideInInspector]
	public bool CanAnimate = true;

	protected void SetOrgColor(Color c)
	{
		_orgColor = c;
		
		// The average of RGB picks the direction: dark colours are lightened and light ones
		// darkened; e.g. grey 0.2 gets +1, so OnDown gives 0.86 per channel.
		float intensity = (_orgColor.r + _orgColor.g + _orgColor.b)/3;
		
		if (intensity < 0.5f)
		{
			_colorDir = 1;
		}
		else
		{
			_colorDir = -1;
		}
	}

	public virtual void OnOver()
	{
		// Skip "OnOver" highlighting when running on mobile devices
		if(!Input.multiTouchEnabled)
		{
			UpdateColor(0.33f);
			EVDAFEN.Audio.Play("BtnOver",SndOver);
		}
	}

	public virtual void Refresh()
	{

	}

	public virtual void OnOut()
	{
		UpdateColor(0);
	}

	public virtual void OnDown()
	{
		UpdateColor(0.66f);
	}

	public virtual void OnClick()
	{
		UpdateColor(0);
		EVDAFEN.Audio.Play("BtnClick",sndClick);
	}

	public virtual void SetDrag(bool isDragging)
	{
	}

	private void UpdateColor(float c)
	{
		if (!CanAnimate)
		{
			return;
		}

		float r = _orgColor.r + (c*_colorDir);
		float g = _orgColor.g + (c*_colorDir);
		float b = _orgColor.b + (c*_colorDir);
		UpdateColor(new Color(r,g,b,_orgColor.a));
	}

	protected virtual void UpdateColor(Color c)
	{
	}
}
