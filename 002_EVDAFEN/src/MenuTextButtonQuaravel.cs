/*
 * Text button with two sliced background graphics: one is shown for right-to-left cultures and the
 * other for all remaining cultures. Its collider is derived from the visible graphic 0.1 s after
 * the button is enabled or its text changes. When autoLogin is set, it runs its own raycast on
 * release. If the release lands on this button, it connects an unauthorised user or upgrades an
 * unverified account, then goes to the MainMenu menu once that call's callback runs.
 */
using UnityEngine;
using Quaravel.Localisation;

public class MenuTextButtonQuaravel : MenuTextButton {
	public tk2dSlicedSprite Gfx;
    public tk2dSlicedSprite GfxArabic;
	public Transform Container = null;

	public bool autoLogin = false;
    protected bool colliderAdded = false;

	/// <summary>
	/// The graphic choice is redone on every enable and follows the culture loaded at that moment.
	/// The collider is built once, unless SetText clears colliderAdded.
	/// </summary>
	void OnEnable() {
        if (!colliderAdded)
            Invoke("AddCollider", .1f);
		
        if(LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft) {
            Gfx.gameObject.SetActive(false);
            GfxArabic.gameObject.SetActive(true);
        } else {
            Gfx.gameObject.SetActive(true);
            GfxArabic.gameObject.SetActive(false);
        }
    }

    public override void SetText(string txt, TextAnchor anchor) {
        base.SetText(txt, anchor);
        // Scheduled even when a collider exists; clearing colliderAdded lets AddCollider rebuild it.
        colliderAdded = false;
        Invoke("AddCollider", .1f);
    }

    void AddCollider() {
        tk2dSlicedSprite gfx;
        
        if(LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft) {
            gfx = GfxArabic;
        } else {
            gfx = Gfx;
        }

		// The culture is read again here, so the collider follows the graphic that is active now.
		if(gfx == null || colliderAdded) return;
		
		// The graphic gets a temporary collider only so it can be measured; that collider is
		// removed again at the end, leaving one collider on the button itself.
		if (gfx.gameObject.GetComponent<BoxCollider>() != null)
		    DestroyImmediate(gfx.gameObject.GetComponent<BoxCollider>());
		
		// Add the collider
		BoxCollider bc = gfx.gameObject.AddComponent<BoxCollider>();
		
		if (gameObject.GetComponent<BoxCollider>() != null)
		    DestroyImmediate(gameObject.GetComponent<BoxCollider>());
        
		BoxCollider bc1 = gameObject.AddComponent<BoxCollider>();
		bc1.size = new Vector3(bc.size.x + 1f, bc.size.y, bc.size.z); // Extra for the '..." performed with the text on end of some strings
		// The centre is the graphic collider's centre moved by the Container's local position.
		bc1.center = new Vector3(bc.center.x, bc.center.y, bc.center.z) + Container.transform.localPosition;

        // Stored as the rest size, so the enlargement in SetDrag starts from this graphic-based
        // size.
        _orgColliderSize = bc1.size;
        
		DestroyImmediate(gfx.gameObject.GetComponent<BoxCollider>());
        
        colliderAdded = true;
	}
    /// <summary>
    /// Cached lookups that work the same way as MenuManager's Camera and MenuSettings properties.
    /// </summary>
    private MenuCamera _camera = null;
    private MenuSettings _menuSettings = null;
    
    private MenuCamera Camera {
        get { 
			if (_camera == null) { 
				_camera = (MenuCamera) GameObject.FindObjectOfType(typeof(MenuCamera));
			}
			return _camera;
		}
    }
    
    private MenuSettings MenuSettings {
		get {
			if (_menuSettings == null) {
				_menuSettings = (MenuSettings) Resources.Load("MenuSettings", typeof(MenuSettings));
			}
			return _menuSettings;
		}
	}
    
    void Update()
    {
        if (Camera == null)
            return;
            
        // Let's do this ourselves
		if (Input.GetMouseButtonUp(0)) {
			if (!autoLogin)
               return;
               
            Ray ray = Camera.Camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// Same ray test as MenuManager, including the 0.15 sphere retry on mobile, but it runs
			// on release and does not need an earlier press on this button.
			bool isHit = Physics.Raycast(ray, out hit, float.PositiveInfinity, MenuSettings.MenuLayers);
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				if (!isHit)
					isHit = Physics.SphereCast(ray, .15f, out hit, float.PositiveInfinity, MenuSettings.MenuLayers);
			}
			
			// Acts only when the hit object carries this very component. The menu change runs in
			// the callback passed to Wait, and nothing happens for an account that is authorised
			// and verified.
			if (isHit && hit.transform.GetComponent<MenuTextButtonQuaravel>() == this) {
				if (!EVDAFEN.QuaravelManager.Instance.IsAuthorized) {
				    EVDAFEN.QuaravelManager.Instance.Connect().Wait(result => {
				        MenuManager.Instance.GotoMenu("MainMenu");
				    });
				}
                else if (EVDAFEN.QuaravelManager.Instance.UserInfo != null && EVDAFEN.QuaravelManager.Instance.UserInfo.AccountType == Quaravel.UserAccountType.Unverified)
                {
                    EVDAFEN.QuaravelManager.Instance.UpgradeSimpleSignupAccount().Wait(pResult =>
                    {
                        MenuManager.Instance.GotoMenu("MainMenu");
                    });
                }
			}
		}
    }
}
