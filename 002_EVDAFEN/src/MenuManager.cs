/*
 * Drives a 3D menu system. A lazily created singleton casts a ray from the menu camera into the
 * menu layers every frame to find the button under the pointer. It tracks hover, press and drag
 * state, and sends over, out, down and click events to the button and then to the static
 * listeners. Menu changes go through GotoMenu, which starts a coroutine that tweens the old menu
 * out and the new one in on real time. While that runs, _isTweening blocks other changes; only a
 * request for "Rescue" is queued and replayed afterwards, and a click, confirm or back press snaps
 * the tween to its end state.
 */
using UnityEngine;
using System.Collections;

public class MenuManager : MonoBehaviour {
	
	/// <summary>
	/// Static hooks that fire after the button's own handler, so other components, such as
	/// MenuSlider, can react to any button's events.
	/// </summary>
	public static System.Action<MenuButton> onButtonOver;
	public static System.Action<MenuButton> onButtonOut;
	public static System.Action<MenuButton> onButtonDown;
	public static System.Action<MenuButton> onButtonClicked;
	
	/// <summary>
	/// Menu being tweened out; it is kept so that a skipped tween can still hide it.
	/// </summary>
	private Menu _lastMenu;
	private Menu _currentMenu;
    /// <summary>
    /// Scene to load when a tween is skipped. InternalGotoScene sets it and InternalGotoMenu clears
    /// it, so an empty value means a plain menu change.
    /// </summary>
    private string _goingToScene = string.Empty;
	
	private bool _isTweening = false;
	private bool _isActive = true;
	/// <summary>
	/// Set when Rescue is requested during a tween, and consumed exactly once when the tween
	/// completes or is skipped.
	/// </summary>
	private bool _shouldBringUpRescueMenu = false;
	private Ray _ray;
	private RaycastHit _hit;
	/// <summary>
	/// True only when this frame's hit is the focused button; a release counts as a click only
	/// then.
	/// </summary>
	private bool _isOverCurrentButton = false;
	/// <summary>
	/// True from mouse down to mouse up, even when the press is over empty space. While it is set,
	/// hover changes are frozen so the pressed button keeps focus.
	/// </summary>
	private bool _isDraggingButton = false;
	private MenuButton _currentButton;
	private bool _isMouseOverMenu = false;
	private MenuCamera _camera;
	private MenuSettings _menuSettings;
	
	#region Singelton

	private static MenuManager _instance;
	/// <summary>
	/// Returns the MenuManager instance
	/// </summary>
	public static MenuManager Instance {
		get {
			// Reuses an object named "Menu Manager" if the scene has one; otherwise it creates one
			// that survives scene loads.
			if (_instance == null) {
				if (GameObject.Find("Menu Manager")) {
					_instance = GameObject.Find("Menu Manager").GetComponent<MenuManager>();
				}
				else {
					GameObject go = new GameObject("Menu Manager");
					_instance = go.AddComponent<MenuManager>();
					DontDestroyOnLoad(go);
				}
			}
			return _instance;
		}
	}
	#endregion
	
    /// <summary>
    /// Gets or sets a value indicating whether this instance is active.
    /// When set to false, it ignores all input.
    /// </summary>
    public bool Active {
        get { return _isActive; }
        set { _isActive = value; }
    }
    /// <summary>
    /// Gets a value indicating whether the mouse is over the menu
    /// </summary>
	public bool IsMouseOverMenu { get { return _isMouseOverMenu; } }
    /// <summary>
    /// Gets the menu camera
    /// </summary>
	public MenuCamera Camera {
		get { 
			if (_camera == null) { 
				// Cached after the first successful lookup. Update checks this field rather than
				// the property, so pointer raycasts run only after something has read this
				// property and found a camera.
				_camera = (MenuCamera) GameObject.FindObjectOfType(typeof(MenuCamera));
			}
			return _camera;
		}
	}
    	
	/// <summary>
	/// Gets the menu settings
	/// </summary>
	public MenuSettings MenuSettings {
		get {
			if (_menuSettings == null) {
				// Loaded from a Resources asset named MenuSettings on first use, then cached.
				_menuSettings = (MenuSettings) Resources.Load("MenuSettings", typeof(MenuSettings));
			}
			return _menuSettings;
		}
	}
	
	public string ActiveMenuId {
		get {
			if (_currentMenu != null)
				return _currentMenu.name;
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Each registered menu starts hidden. It is tweened in as the current menu only if IsVisible
	/// is still true after Hide.
	/// </summary>
	public void RegisterMenu(Menu menu)
	{
		menu.Hide();
		if (menu.IsVisible)
			GotoMenu(menu);
	}
	
	public bool IsTweening {
		get {
			return _isTweening;
		}
	}
	
	public float ScreenScale {
		get {
			// Example: a 4:3 screen (1.333) with the default 16:9 target (1.778) gives about 0.75;
			// values above 1 mean a wider screen.
			return Camera.Camera.aspect / MenuSettings.WantedAspectRatio;
		}
	}
	
	/// <summary>
	/// Gets the current menu
	/// </summary>
	public Menu CurrentMenu {
		get {
			return _currentMenu;
		}
	}
	
	private void Update() {
		if (!_isActive)
			return;
		
        // Support skipping the tween
		if (_isTweening) {
			// A skip finishes the transition at once: it hides the outgoing menu, shows the
			// incoming one, cancels the timing coroutine and, for a scene transition, loads the
			// scene.
			if (Input.GetMouseButtonDown(0) || EVDAFEN.InputUtility.IsConfirmDown || EVDAFEN.InputUtility.IsBackDown) {
				if (_lastMenu != null) {
					_lastMenu.Hide();
				}
				if (_currentMenu != null) {
					_currentMenu.Show();
				}
				
				// This also stops InternalGotoMenu before it reaches its own Rescue check, which
				// is why the check is repeated below.
				StopAllCoroutines();
				if (!string.IsNullOrEmpty(_goingToScene)) {
					Application.LoadLevel(_goingToScene);
				}
				
				_isTweening = false;
				
				// A skipped transition goes to a queued Rescue here, just as a completed one
				// does.
				if (_shouldBringUpRescueMenu) {
					_shouldBringUpRescueMenu = false;
					GotoMenu("Rescue");
				}
			}
		}
			
		// Hover flags are recomputed every frame; they stay false when there is no camera or
		// nothing is hit.
		_isMouseOverMenu = false;
		_isOverCurrentButton = false;
		
		// Try to find whether the mouse is over a current button
		if (_camera != null) {
			_ray = _camera.Camera.ScreenPointToRay(Input.mousePosition);
			bool hit = Physics.Raycast(_ray, out _hit, float.PositiveInfinity, MenuSettings.MenuLayers);
			// On Android and iOS, a miss is retried with a 0.15-unit sphere so that slightly
			// imprecise touches still land on nearby buttons.
			if (Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.IPhonePlayer) {
				if (!hit)
					hit = Physics.SphereCast(_ray, 0.15f, out _hit, float.PositiveInfinity, MenuSettings.MenuLayers);
			}
			
			if (hit) {
				_isMouseOverMenu = true;
				MenuButton button = _hit.transform.GetComponent<MenuButton>();
				_isOverCurrentButton = _currentButton == button;
				if (_currentButton != null) {
					if (!_isDraggingButton) {
						 // Moving off the focused button releases it; a different button can only
						 // gain focus on a later frame.
						 if (button != _currentButton) {
							OnOut(_currentButton);
						}
					}
					else if (_currentButton == button) {
						// While a press is held, coming back onto the pressed button sends OnDown
						// again so it shows as pressed.
						OnDown(_currentButton);
					}
				}
				// Focus is taken only when nothing is focused and no press is in progress, so
				// dragging onto another button does not steal focus.
				if (_currentButton == null && button != null && !_isDraggingButton) {
					_currentButton = button;
					OnOver(_currentButton);
				}
			}
			else if (!_isDraggingButton) {
				// A miss releases focus unless a press is held; OnOut does nothing when no button
				// is focused.
				OnOut(_currentButton);
			}
		}
		
		// Mouse down
		if (Input.GetMouseButtonDown(0)) {
			if (_currentButton != null) {
				OnDown(_currentButton);
				_currentButton.SetDrag(true);
			}
			_isDraggingButton = true;
		}
		
		// Mouse onClick
		if (Input.GetMouseButtonUp(0)) {
			// A click fires only when the release happens over the same button that was pressed;
			// releasing anywhere else just cancels the drag.
			if (_currentButton != null && _isDraggingButton) {
				if (_isOverCurrentButton) {
					OnClick(_currentButton);
				}
				_currentButton.SetDrag(false);
			}
			_isDraggingButton = false;
		}
	}
	
	public void OnOut(MenuButton btn) {
		OnOut(btn, false);
	}
	
	/// <summary>
	/// A forced call notifies the given button whether or not it has focus. On the normal path,
	/// focus is cleared when no press is held; during a press, the button is sent OnOver instead
	/// and keeps focus.
	/// </summary>
	public void OnOut(MenuButton btn, bool forced) {
		if (forced && btn.IsActive) {
			btn.OnOut();
			if (onButtonOut != null) onButtonOut(btn);
		}
		if (_currentButton != null) {
			if (!_isDraggingButton) {
				if (btn.IsActive) {
					btn.OnOut();
					if (onButtonOut != null) onButtonOut(btn);
				}
				_currentButton = null;
			}
			else
				OnOver(btn);
		}
	}

	public void OnOver(MenuButton btn) {
		// Inactive buttons ignore every event; the static hook runs after the button's own
		// handler.
		if (btn != null && !btn.IsActive) return;
		btn.OnOver();
		if (onButtonOver != null) onButtonOver(btn);
	}
	
	public void OnDown(MenuButton btn) {
		if (!btn.IsActive) return;
		btn.OnDown();
		if (onButtonDown != null) onButtonDown(btn);
	}
	
	public void OnClick(MenuButton btn) {
		if (!btn.IsActive) return;
		btn.OnClick();
		if (onButtonClicked != null) onButtonClicked(btn);
	}
	
	/// <summary>
	/// Clears the transition state, so the next scene starts with no current menu and nothing
	/// queued.
	/// </summary>
	private void OnLevelLoaded() {
		_isTweening = false;
		_shouldBringUpRescueMenu = false;
		_currentMenu = null;
		_goingToScene = string.Empty;
	}
	
	public void GotoMenu(string name) {
		if (string.IsNullOrEmpty(name)) {
			GotoMenu((Menu)null);
			return;
		}
		// Menus are found by GameObject name. An empty name tweens the current menu out with
		// nothing tweened in.
		GameObject go = GameObject.Find(name);
		if (go != null) {
			Menu menu = go.GetComponent<Menu>();
			if (menu != null) {
				GotoMenu(menu);
				return;
			}
		}
		Debug.LogError("Could not find menu with name: "+name);
	}
	
	public void GotoMenu(Menu menu) {
		if (_isTweening) {
			// Only Rescue is queued; any other request made during a tween is dropped with a log
			// message.
			if (menu != null && menu.name == "Rescue") {
				_shouldBringUpRescueMenu = true;
				Debug.Log("Queueing up transition to Rescue");
			}
			else
				Debug.Log("Can't goto menu "+(menu ? menu.name : "<null>")+". Already in the process of tweening");
			return;
		}

        // Opening Postgame requests an ad, keyed by the menu name, before the transition starts.
        if (menu != null && menu.name == "Postgame") {

            IcyTowerAdManager.Instance.ShowAd(menu.name);

        }

		StartCoroutine(InternalGotoMenu(menu));
	}

	/// <summary>
	/// The two phases run one after the other on real time, so transitions finish even while
	/// Time.timeScale is 0. With both times at 0.25 s, a full swap takes about 0.5 s, or 0.25 s
	/// when there was no previous menu.
	/// </summary>
	private IEnumerator InternalGotoMenu(Menu menu) {
		_isTweening = true;
		_goingToScene = string.Empty;
		
		// The current menu is switched at the start, so CurrentMenu and ActiveMenuId already
		// report the target while the tween runs.
		_lastMenu = _currentMenu;
		_currentMenu = menu;
		
		if (_lastMenu != null) {
			_lastMenu.TweenOut();
			float targetTime = Time.realtimeSinceStartup + MenuSettings.TweenOutTime;
			while (Time.realtimeSinceStartup < targetTime) {
				yield return null;
			}
			_lastMenu.Hide();
		}
		if (_currentMenu != null) {
			_currentMenu.TweenIn();
			float targetTime = Time.realtimeSinceStartup + MenuSettings.TweenInTime;
			while (Time.realtimeSinceStartup < targetTime) {
				yield return null;
			}
		}
		
		_isTweening = false;
		
		// Replays a Rescue request that arrived during the tween; _isTweening is cleared first so
		// GotoMenu accepts it.
		if (_shouldBringUpRescueMenu) {
			_shouldBringUpRescueMenu = false;
			GotoMenu("Rescue");
		}
	}
	
	/// <summary>
	/// Cancels any transition coroutine and leaves no current menu before loading.
	/// </summary>
	public void GotoSceneInstantly(string scene) {
		_isTweening = false;
		_currentMenu = null;
		StopAllCoroutines();
		Application.LoadLevel(scene);
	}

    private IEnumerator InternalGotoScene(string scene) {
		_isTweening = true;
		// Recording the scene lets a skip in Update load it at once instead of waiting for the
		// tween.
		_goingToScene = scene;
		
		if (_currentMenu != null) {
			_currentMenu.TweenOut();
			float targetTime = Time.realtimeSinceStartup + MenuSettings.TweenOutTime;
			while (Time.realtimeSinceStartup < targetTime) {
				yield return null;
			}
		}
		
		GotoSceneInstantly(scene);
    }
}
