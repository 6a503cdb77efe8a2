using UnityEngine;

public class RightToLeftHelper : MonoBehaviour
{	
	[SerializeField]
	private bool _flipSprite;
	[SerializeField]
	private bool _flipPosition;
	[SerializeField]
	private Vector3 _offset = Vector3.zero; 
	private Vector3 _originalPosition = Vector3.zero;
	private Vector3 _originalSpriteScale = Vector3.one;
	private Vector3 _originalOffset = Vector3.zero;

	public bool FlipPosition 
	{ 
		get 
		{
			return _flipPosition;
		} 
		set 
		{ 
			_flipPosition = value; 
		} 
	}
	
	/// <summary>
	/// Originals are captured once here; every later reset restores these, so changes made to
	/// position or scale after Start are overwritten on a language change.
	/// </summary>
	private void Start ()
	{
		_originalPosition = transform.localPosition;		
		_originalOffset = _offset;

		// we only handle tk2d sprites
		tk2dSprite sprite = this.GetComponent<tk2dSprite>();
		if(sprite != null)
		{
			_originalSpriteScale = sprite.scale;			
		}
		else
		{
			tk2dSlicedSprite ss = this.GetComponent<tk2dSlicedSprite>();
			if(ss != null)
			{
				_originalSpriteScale = ss.scale;				
			}
		}		

		Initialize();

		// register to culture change
		this.RegisterCultureChangedEvent(LanguageChanged);
	}

	private bool _isRegisteredToRefresh;
	DynamicFont dynFont;
	void RegisterToRefresh()
	{
		// Guards against adding UpdateRightToLeft to FontRefreshed more than once, which would
		// reapply it repeatedly per refresh.
		if(_isRegisteredToRefresh)
			return;

		dynFont = GetComponent<DynamicFont>();
		// Without a DynamicFont the flag stays false, so the offset is applied only once, by
		// UpdateRightToLeft.
		if(dynFont != null)
		{						
			dynFont.FontRefreshed += UpdateRightToLeft;
			_isRegisteredToRefresh = true;			
		}
	}

	void UnregisterToRefresh()
	{
		if(!_isRegisteredToRefresh)
			return;

		if(dynFont != null)
		{			
			dynFont.FontRefreshed -= UpdateRightToLeft;
			_isRegisteredToRefresh = false;			
		}
	}

	void OnDestroy()
	{
		UnregisterToRefresh();		
		this.UnregisterCultureChangedEvent(LanguageChanged);
	}

	void LanguageChanged(Quaravel.Localisation.QuaravelCultureInfo pChangedLanguage)
	{			
		// if we have updated this item to the RTL, reset its values for potential next arabic changes
		UnregisterToRefresh();
		// Restores the serialized offset before reapplying, so switching between two right-to-left
		// languages does not stack offsets.
		_offset = _originalOffset;
		Initialize();
	}

	void Initialize()
	{		
		if(!Quaravel.Localisation.LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
		{
			// if we have updated the scale, revert back
			tk2dSprite sprite = this.GetComponent<tk2dSprite>();
			if(sprite != null)
			{
				sprite.scale = _originalSpriteScale;
			}
			else
			{
				tk2dSlicedSprite ss = this.GetComponent<tk2dSlicedSprite>();
				if(ss != null)
				{
					ss.scale = _originalSpriteScale;
				}
			}	
			
			transform.localPosition = _originalPosition;	
		}
		else
		{			
			RegisterToRefresh();
			UpdateRightToLeft();
		}
	}	

	void UpdateRightToLeft()
	{
		// we only handle tk2d sprites
		if(_flipSprite)
		{
			tk2dSprite sprite = this.GetComponent<tk2dSprite>();
			if(sprite != null)
			{
				sprite.scale = new Vector3(-_originalSpriteScale.x, _originalSpriteScale.y, _originalSpriteScale.z);				
			}
			else
			{
				tk2dSlicedSprite ss = this.GetComponent<tk2dSlicedSprite>();
				if(ss != null)
				{
					ss.scale = new Vector3(-_originalSpriteScale.x, _originalSpriteScale.y, _originalSpriteScale.z);				
				}
			}	
		}
			
		if(_flipPosition)
		{
			// Mirrors around the parent origin from the original position, so reapplying gives the same result.
			transform.localPosition = new Vector3(-_originalPosition.x, _originalPosition.y, _originalPosition.z);	
		}
		else
		{
			transform.localPosition = _originalPosition;
		}
		
		// Must run after the flip so the offset is added to the mirrored position, not mirrored
		// with it.
		UpdateOffset();
	}

	void UpdateOffset()
	{
		// Adds the offset once to the position that UpdateRightToLeft has just placed; a font
		// refresh runs UpdateRightToLeft again, so the result stays the same.
		transform.localPosition += _offset;
	}

	void OnDrawGizmosSelected() 
	{
		if(_offset == Vector3.zero)
			return;

		Vector3 start = transform.position;
		Vector3 end = transform.position + _offset;

		end = start + _offset;

		// display an arrow from the start to the end position
		float size = 0.2f;
		Vector3 down = transform.up * -size;
		Vector3 up = transform.up * size;
		Gizmos.DrawLine(start + up, start + down);
		Gizmos.DrawLine(end + up, end + down);
		Gizmos.DrawLine(start, end);
	}
}
