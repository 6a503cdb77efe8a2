/*
 * Tracks hover, press and release over the three category buttons while the menu manager's current
 * menu is named "Highscore", and raises the static OnCategoryChanged event when a press is
 * released over the button picked up before it. SelectCategory separately stores the category and
 * marks only the matching button active. Camera and MenuSettings are looked up lazily and cached.
 */
using UnityEngine;

using EVDAFEN;

public class HighscoreCategoryMenu : MonoBehaviour {

	#region Public Members
	public HighscoreCategoryButton Score;
	public HighscoreCategoryButton Floor;
	public HighscoreCategoryButton Combo;
	
	public static System.Action<HighscoreCategory> OnCategoryChanged;
	#endregion
	
	#region Private Members
	private Ray _ray;
	private RaycastHit _hit;
	
	private bool _isOverCurrentButton = false;
	private bool _isDraggingButton = false;
	private HighscoreCategoryButton _currentButton = null;
	
	private MenuCamera _camera;
	private MenuSettings _menuSettings;

	private HighscoreCategory _currentCategory = HighscoreCategory.SCORE;
	#endregion

	#region Public Properties
	public HighscoreCategory CurrentCategory
	{
		get
		{
			return _currentCategory;
		}
	}
	#endregion

	public void Start()
	{
		Score.HighscoreCategory = HighscoreCategory.SCORE;
		Floor.HighscoreCategory = HighscoreCategory.FLOOR;
		Combo.HighscoreCategory = HighscoreCategory.COMBO;
	}

	public void SelectCategory(HighscoreCategory category)
	{
		_currentCategory = category;
		Score.Active = (category == HighscoreCategory.SCORE);
		Floor.Active = (category == HighscoreCategory.FLOOR);
		Combo.Active = (category == HighscoreCategory.COMBO);
	}
	
	#region Properties
	public MenuCamera Camera
	{
		get
		{
			if (_camera == null)
			{
				_camera = (MenuCamera)FindObjectOfType(typeof(MenuCamera));
			}
			
			return _camera;
		}
	}
	
	public MenuSettings MenuSettings
	{
		get
		{
			if (_menuSettings == null)
			{
				_menuSettings = (MenuSettings)Resources.Load("MenuSettings",typeof(MenuSettings));
			}
			
			return _menuSettings;
		}
	}
	#endregion
	
	#region Mouse Methods
	private void Update()
	{
		// Pointer handling runs only while the Highscore menu is current, so other menus' clicks
		// can't change the category.
		if (MenuManager.Instance.CurrentMenu == null || MenuManager.Instance.CurrentMenu.name != "Highscore")
		{
			return;
		}
		
		_isOverCurrentButton = false;

		if (Camera != null)
		{
			_ray = Camera.Camera.ScreenPointToRay(Input.mousePosition);
			
			bool hitSomething = Physics.Raycast(_ray,out _hit,Mathf.Infinity,MenuSettings.MenuLayers);
			
			const float radius = 0.15f;
			
			// On Android and iPhone a missed ray is retried as a sphere cast of radius 0.15,
			// giving touches a wider hit area.
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (!hitSomething)
				{
					hitSomething = Physics.SphereCast(_ray,radius,out _hit,Mathf.Infinity,MenuSettings.MenuLayers);
				}
			}
			
			if (hitSomething)
			{
				HighscoreCategoryButton touchedButton = _hit.transform.GetComponent<HighscoreCategoryButton>();
				// Checked before _currentButton can change this frame, so at release it tells
				// whether the pointer is still over the button picked up earlier.
				_isOverCurrentButton = (_currentButton == touchedButton);
				
				if (_currentButton != null)
				{
					// Are we dragging?
					if (!_isDraggingButton)
					{
						// Still over?
						if (touchedButton != _currentButton)
						{
							OnOut(_currentButton);
						}
					}
					else
					{
						if (_currentButton == touchedButton)
						{
							OnDown(_currentButton);
						}
					}
				}
				
				// New one here?
				if (_currentButton == null && touchedButton != null && !_isDraggingButton)
				{
					_currentButton = touchedButton;
					OnOver(_currentButton);
				}
			} else {
				if (!_isDraggingButton)
				{
					// With nothing hit and no drag in progress this clears the current button,
					// since OnOut looks only at _currentButton, not at its argument.
					OnOut(_currentButton);
				}
			}
		}
		
		// Check mouse down
		if (Input.GetMouseButtonDown(0))
		{
			if (_currentButton != null)
			{
				OnDown(_currentButton);
			}
			
			// Dragging is set even with no button under the pointer, which stops a new button
			// being picked up until the mouse is released.
			_isDraggingButton = true;
		}
		
		// Check button up
		if (Input.GetMouseButtonUp(0))
		{
			if (_currentButton != null && _isDraggingButton && _isOverCurrentButton)
			{
				OnCategoryChanged(_currentButton.HighscoreCategory);
			}
			_isDraggingButton = false;
		}
	}
	
	public void OnOut(HighscoreCategoryButton btn)
	{
		OnOut(btn, false);
	}
	
	/// <summary>
	/// When not dragging, leaving clears the current button so another can be picked up; while
	/// dragging the button is kept and OnOver is called instead.
	/// </summary>
	public void OnOut(HighscoreCategoryButton btn, bool forced)
	{
		if (_currentButton != null)
		{
			if (!_isDraggingButton)
			{
				_currentButton = null;
			}
			else
			{
				OnOver(btn);
			}
		}
	}
	
	public void OnOver(HighscoreCategoryButton btn)
	{

	}
	
	public void OnDown(HighscoreCategoryButton btn)
	{

	}
	
	#endregion
}
