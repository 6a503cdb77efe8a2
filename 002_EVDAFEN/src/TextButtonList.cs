/*
 * Lays out menu controls along one direction and moves a keyboard or controller pointer over them.
 * Each Add method instantiates a prefab from Resources and configures it. SetupButton then places
 * it at the running _height offset, names it by its ID and registers it by MenuButton and in
 * insertion order. The first addition also creates the pointer sprite. MenuManager click and hover
 * events are routed here: buttons with a target menu or scene navigate, and others raise
 * onButtonResponse. Hovering and arrow keys move the pointer and raise onPointingAtButton.
 * Right-to-left cultures swap Left and Right.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Quaravel.Localisation;

public class TextButtonList : MonoBehaviour
{
    /// <summary>
    /// True until the pointer sprite has been created by the first SetupButton call.
    /// </summary>
    private bool _doInit = true;
	
	public ListDirection Direction;
	private float Spacing = 0.16f;
	
	/// <summary>
	/// Receives the ID of a clicked button that has neither a menu nor a scene target.
	/// </summary>
	public Action<string> onButtonResponse;
	/// <summary>
	/// Receives the pointed button's GameObject name, which SetupButton sets to its ID.
	/// </summary>
	public Action<string> onPointingAtButton;
	
	public bool ExtraLargeButtons = false;
	
    private class ButtonResponse
    {
        public string ID;
        public int Index;
        public string Txt;
        public MenuButton Button;
        /// <summary>
        /// Empty means no navigation. OnButtonClicked checks the menu target before the scene
        /// target.
        /// </summary>
        public string GotoMenu = string.Empty;
        public string GotoScene = string.Empty;
    }

	/// <summary>
	/// Holds buttons in insertion order, so each entry's Index equals its position here. The
	/// dictionary serves lookups from MenuManager events.
	/// </summary>
	private List<ButtonResponse> _sortedButtonList = new List<ButtonResponse>();
	private Dictionary<MenuButton, ButtonResponse> _buttons = new Dictionary<MenuButton, ButtonResponse>();
	
	/// <summary>
	/// Non-zero means a gap is inserted before the next item.
	/// </summary>
	private int _count;
	/// <summary>
	/// Running offset along DirectionVector where the next item is placed.
	/// </summary>
	private float _height;
	
	private Transform _pointerSprite;
	/// <summary>
	/// Index into _sortedButtonList of the item the pointer is on.
	/// </summary>
	private int _pointerMark;


    private ListDirection _originalDirection;

    public enum ListDirection
	{
		Down,
		Up,
		Left,
		Right
	}
	
	[HideInInspector]
	public bool IsEnabled = true;
	
	public DynamicFont.WrapType Wrapping;
	public float WrapWidth;

    private KeyCode _enterDown = KeyCode.None;
	
	void Start()
    {
        _originalDirection = Direction;
		// These are static events, so every list sees every click and hover and filters by its own
		// dictionary.
		MenuManager.onButtonClicked += new Action<MenuButton>(OnButtonClicked);
		MenuManager.onButtonOver += new Action<MenuButton>(OnButtonOver);

        DecideDirection();
	}


    /// <summary>
    /// Up and Down are left as they are. Resetting _height means items added afterwards start again
    /// at offset zero.
    /// </summary>
    public void DecideDirection()
    {

        if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
        {
            if(_originalDirection == TextButtonList.ListDirection.Right) {
                Direction = TextButtonList.ListDirection.Left;
            } else if(_originalDirection == TextButtonList.ListDirection.Left) {
                Direction = TextButtonList.ListDirection.Right;
            }

        }
        else
        {
            Direction = _originalDirection;
        }
		Spacing = 0.16f;

        _height = 0;

    }
	
	void OnEnable()
	{
		if (_pointerSprite != null)
		{
			// Reapplies the default pointer visibility each time the list is enabled.
			_pointerSprite.GetComponent<Renderer>().enabled = EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault;
		}
	}
    
	private Vector3 DirectionVector
	{
		get
		{
			switch(Direction)
			{
			case ListDirection.Down: return Vector3.down;
			case ListDirection.Up: return Vector3.up;
			case ListDirection.Left: return Vector3.left;
			case ListDirection.Right: return Vector3.right;
			default: return Vector3.zero;
			}
		}
	}

	public void AddSpacing(float height)
	{
		_height += height;
	}

    public void AddSpacing()
    {
        _height += Spacing;
    }
	
	private void Init()
	{
		if (!_doInit) 
			return;
			
		_pointerSprite = Instantiate<Transform>((Transform)Resources.Load("Menu/Pointer", typeof(Transform)));
		_pointerSprite.parent = transform;
		_pointerSprite.localPosition = Vector3.zero;
		_pointerSprite.GetComponent<Renderer>().enabled = EVDAFEN.InputUtility.ShouldPointerBeEnabledByDefault;
			
		_doInit = false;
	}

	public MenuTextButton AddResponseButton(string ID,string txt)
	{
        return AddButton(new ButtonResponse() { ID = ID, Txt = txt });
	}

    public MenuTextButton AddQuaravelButton(string ID, string txt)
    {
		return AddButton(new ButtonResponse() { ID = ID, Txt = txt }, "Menu/MenuQuaravelButton");
    }

	public MenuTextButton AddMenuButton(string ID,string txt, string gotomenu)
	{
        ButtonResponse btn = new ButtonResponse();
        btn.ID = ID;
        btn.Txt = txt;
        btn.GotoMenu = gotomenu;

        return AddButton(btn);
	}
	
	public MenuTextButton AddSceneButton(string ID, string txt, string gotoscene)
	{
        ButtonResponse btn = new ButtonResponse();
        btn.ID = ID;
        btn.Txt = txt;
        btn.GotoScene = gotoscene;

        return AddButton(btn);
	}

    public MenuSlider AddSlider(string ID, float length, string spriteID)
    {
        ButtonResponse btn = new ButtonResponse();
        btn.ID = ID;

        return AddSlider(btn, length, spriteID);
    }

    public MenuToggleButton AddToggleButton(string ID, string txt, bool defaultValue)
	{
		ButtonResponse btn = new ButtonResponse(){ID = ID}; 
        return AddToggleButton(btn, txt, defaultValue);
	}
	
	public MenuMultiChoiceButton AddMultiChoiceButton(string ID, string txt, string[] pStringIDs, int defaultValue, bool pIsLocalised = true)
    {
		ButtonResponse btn = new ButtonResponse(){ID = ID}; 
        return AddMultiChoiceButton(btn, txt, pStringIDs, defaultValue, pIsLocalised);
    }
	
	/// <summary>
	/// Every item except the first gets a Spacing gap first. For a Down list of three items the
	/// offsets are 0, -0.16 and -0.32 on y, plus any AddSpacing calls.
	/// </summary>
	private void SetupButton(string pNamePrefix, ButtonResponse pResponse, MenuButton pButton)
    {
        if (_count != 0)
        {
            _height += Spacing;
        }
		

		
		Transform t = pButton.transform;
		
		t.name = pResponse.ID;
		//Setup the transform
		t.parent = transform;
		
        t.localPosition = Vector3.zero + DirectionVector * _height;
		t.localScale = Vector3.one;
		
        //Add to the dictionaries
        pResponse.Button = pButton;
		// Taken before the Add below, so it matches the item's position in _sortedButtonList.
		pResponse.Index = _buttons.Count;
		
        _buttons.Add(pButton, pResponse);
		            
		
        _sortedButtonList.Add(pResponse);
		
		_count ++;
		
		// Wrapping is applied after the text has been set by the caller, and Refresh redraws with
		// it.
		if (Wrapping != DynamicFont.WrapType.NoWrap)
		{
			pButton.GetComponent<DynamicFont>().Wrapping = Wrapping;
			pButton.GetComponent<DynamicFont>().WrapWidth = WrapWidth;
			pButton.GetComponent<DynamicFont>().Refresh();
		}
			
		// Runs on every addition, but creates the pointer only once.
		Init();
    }
	
	private MenuTextButton AddButton(ButtonResponse btn)
	{
		return AddButton(btn, "Menu/MenuTextButton");
	}

	private MenuTextButton AddButton(ButtonResponse btn, string pPrefab)
	{
		Transform t = GetMenuPrefab(pPrefab);
        MenuTextButton b = t.GetComponent<MenuTextButton>();
		b.ExtraLargeCollider = ExtraLargeButtons;
        b.SetText(btn.Txt);

		SetupButton("Btn: ", btn, b);

        return b;
	}

    private MenuSlider AddSlider(ButtonResponse btn, float length, string spriteID)
    {
        Transform t = GetMenuPrefab("Menu/MenuSlider");
        MenuSlider b = t.GetComponent<MenuSlider>();
        
        b.Setup(length, spriteID);

        SetupButton("Btn: ", btn, b);

        return b;
    }

    private MenuToggleButton AddToggleButton(ButtonResponse btn, string txt, bool defaultValue)
	{
		Transform t = GetMenuPrefab("Menu/MenuToggleButton");

        MenuToggleButton b = t.GetComponent<MenuToggleButton>();
		b.IsChecked = defaultValue;
		b.Label = txt;

		SetupButton("Toggle: ", btn, b);
		
        return b;
	}
	
	private MenuMultiChoiceButton AddMultiChoiceButton(ButtonResponse btn, string txt, string[] pStringIDs, int defaultValue, bool pIsLocalised)
    {
        Transform t = GetMenuPrefab("Menu/MenuMultiChoiceButton");


        MenuMultiChoiceButton b = t.GetComponent<MenuMultiChoiceButton>();
        b.SelectedIndex = defaultValue;
        b.Label = txt;
		b.IsLocalized = pIsLocalised;
		b.SetStringIDs(pStringIDs);

        SetupButton("MultiChoice: ", btn, b);
		
		return b;
    }

	
	/// <summary>
	/// Loads the prefab by resource path and returns a new instance.
	/// </summary>
	private Transform GetMenuPrefab(string pId)
	{
        var r = (Transform) Resources.Load(pId, typeof(Transform));
		return Instantiate<Transform>(r);
	}
	
	/// <summary>
	/// Ignores buttons that belong to other lists, and does nothing while IsEnabled is false.
	/// </summary>
	private void OnButtonClicked(MenuButton btn)
	{
		if (!IsEnabled)
		{
			return;
		}
		if (_buttons.ContainsKey(btn))
		{
			if (_buttons[btn].GotoMenu != string.Empty)
			{
				MenuManager.Instance.GotoMenu(_buttons[btn].GotoMenu);
			}
			else if (_buttons[btn].GotoScene != string.Empty)
			{
                MenuManager.Instance.GotoSceneInstantly(_buttons[btn].GotoScene);
			}
			else if (onButtonResponse != null)
			{
				onButtonResponse(_buttons[btn].ID);
			}
		}
	}
	
	private void OnButtonOver(MenuButton btn)
	{
		if (!IsEnabled)
		{
			return;
		}
		if(_buttons.ContainsKey(btn))
		{
			PointAt(_buttons[btn].Index);
		}
		else
		{
			// A slider's inner button is not a dictionary key, so sliders are searched for a
			// matching inner button.
			foreach(ButtonResponse br in _sortedButtonList)
			{
				if(br.Button is MenuSlider)
				{
					MenuSlider slider = br.Button as MenuSlider;
                    
					if(slider.Button == btn)
						PointAt(br.Index);
				}
			}
		}
	}
	
	public float Height
	{
		get
		{
			return _height;
		}
	}
	
	public void Clear()
	{
		// Destroys the controls and resets the layout. The pointer sprite is kept.
		foreach(var kvp in _buttons)
			Destroy(kvp.Value.Button.gameObject);
		
		_buttons.Clear();
		_sortedButtonList.Clear();
		_count = 0;
		
		_height = 0f;
	}

    void Update()
    {
		if(_pointerSprite == null || _sortedButtonList.Count == 0)
			return;
		
		int old = _pointerMark;
		if(EVDAFEN.InputUtility.IsUpDown)
		{
			// Up and down keys only move the pointer in Up and Down lists, and left and right keys
			// only in Left and Right lists.
			if(Direction == ListDirection.Down)
				_pointerMark--;
			else if(Direction == ListDirection.Up)
				_pointerMark++;
		}
		if(EVDAFEN.InputUtility.IsDownDown)
		{
			if(Direction == ListDirection.Down)
				_pointerMark++;
			else if(Direction == ListDirection.Up)
				_pointerMark--;
		}
		
		if(EVDAFEN.InputUtility.IsLeftDown)
		{
			if(Direction == ListDirection.Right)
				_pointerMark--;
			else if(Direction == ListDirection.Left)
				_pointerMark++;
		}
		if(EVDAFEN.InputUtility.IsRightDown)
		{
			if(Direction == ListDirection.Right)
				_pointerMark++;
			else if(Direction == ListDirection.Left)
				_pointerMark--;
		}
		
		// Wraps around: stepping back from the first item goes to the last, and stepping past the
		// last goes to the first.
		if(_pointerMark < 0)
		{
			_pointerMark = _buttons.Count-1;
		}
		if(_pointerMark >= _buttons.Count)
		{
			_pointerMark = 0;
		}
		
		// Sound, visibility and repositioning happen only when the mark actually changed.
		if(_pointerMark != old)
		{
			_pointerSprite.GetComponent<Renderer>().enabled = true;
			EVDAFEN.Audio.Play("BtnOver", _sortedButtonList[_pointerMark].Button.SndOver);
			PointAt(_pointerMark);
		}
        
        // Remembers which confirm key went down and clicks on that key's release, so a single
        // press gives a single click.
        KeyCode firstDown = EVDAFEN.InputUtility.GetFirstDownConfirmKey();
        if(firstDown != KeyCode.None)
        {
            _enterDown = firstDown;
        }

        if (_enterDown != KeyCode.None && Input.GetKeyUp(_enterDown))
		{
			MenuManager.Instance.OnClick(_sortedButtonList[_pointerMark].Button);
            _enterDown = KeyCode.None;
		}
		
		
		// Left and right also nudge a slider under the pointer. In a Left or Right list they move
		// the pointer first.
		if(EVDAFEN.InputUtility.IsLeftDown)
		{
			OnArrowKey(-1);
		}
		
		if (EVDAFEN.InputUtility.IsRightDown)
		{
			OnArrowKey(1);
		}
    }

    /// <summary>
    /// Places the pointer at the left edge of the button's renderer, or the right edge in
    /// right-to-left cultures. If there is none, it uses a child sliced sprite's renderer, and
    /// failing that the button's local position.
    /// </summary>
    public void PointAt(int num)
    {
		if(_pointerSprite == null)
			return;
		
        _pointerMark = num;

        Transform t = _sortedButtonList[_pointerMark].Button.transform;
        Renderer r = t.GetComponent<Renderer>();
		
		if(r == null && t.GetComponentInChildren<tk2dSlicedSprite>() != null)
		{
			r = t.GetComponentInChildren<tk2dSlicedSprite>().GetComponent<Renderer>();
		}

        if (r != null)
        {
			if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
            {
                _pointerSprite.position = r.bounds.center - Vector3.left * r.bounds.extents.x;

            }
            else
            {

                _pointerSprite.position = r.bounds.center + Vector3.left * r.bounds.extents.x;
            }
        }
        else
        {
            _pointerSprite.localPosition = _sortedButtonList[_pointerMark].Button.transform.localPosition;
        }

        if (onPointingAtButton != null)
        {
            onPointingAtButton(_sortedButtonList[_pointerMark].Button.name);
        }
    }
	
    public void PointAt()
    {
        PointAt(_pointerMark);
    }
	
	/// <summary>
	/// Does nothing when no item has this ID.
	/// </summary>
	public void PointAt(string id)
	{
		if(_pointerSprite == null)
			return;
		
		foreach(ButtonResponse br in _sortedButtonList)
		{
			if(br.ID == id)
			{
				PointAt(br.Index);
				return;
			}
		}
	}

    public string PointingAt()
    {
        return _sortedButtonList[_pointerMark].ID;
    }

    private void OnArrowKey(int dir)
	{
        if (_sortedButtonList[_pointerMark].Button is MenuSlider)
        {
            MenuSlider slider = _sortedButtonList[_pointerMark].Button as MenuSlider;
            // Each press changes the slider value by 0.1 in the given direction.
            slider.SetValue(slider.GetValue() + 0.1f * dir);
        }
	}
    
}
