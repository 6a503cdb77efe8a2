/*
 * Displays the player's hard-currency amount with a token icon beside it, and opens the Shop menu
 * when the text or the icon is tapped.
 */
using UnityEngine;
using EVDAFEN;

public class TokenBalance : MonoBehaviour 
{
	private MenuCamera _camera;
	private MenuSettings _menuSettings;

	[SerializeField]
	private bool _clickEnabled=true;
	
	/// <summary>
	/// Starting at -1 makes the first Update apply the real amount, as long as that amount is not
	/// -1.
	/// </summary>
	private int _tokensLeft = -1;

	private void Start()
	{
	}
	
	public int TokensLeft
	{
		get{ return _tokensLeft;}
		set
		{
			// Update assigns this value every frame, so this early return means the text, layout
			// and collider are rebuilt only when the amount changes.
			if(_tokensLeft==value)
				return;
			
			_tokensLeft = value;
			
			//Set the value
			GetComponentInChildren<tk2dTextMesh>().text = _tokensLeft + string.Empty;
			GetComponentInChildren<tk2dTextMesh>().Commit();
			
			tk2dSprite token = GetComponentInChildren<tk2dSprite>();
			
			Vector3 pos = token.transform.localPosition;
			// Places the icon to the left by the text renderer's width plus half the icon's width,
			// measured after Commit has updated the text.
			pos.x = -(GetComponent<Renderer>().bounds.size.x + GetComponentInChildren<tk2dSprite>().GetComponent<Renderer>().bounds.size.x/2);
			pos.z = 0;
			token.transform.localPosition = pos;
			
			//Box Collider needs to be remade to fit the new text
			if(GetComponent<Collider>()!=null)
				DestroyImmediate(GetComponent<Collider>());
			// DestroyImmediate removes the old collider now rather than at the end of the frame,
			// so only the newly added collider, fitted to the new text, remains.
			gameObject.AddComponent<BoxCollider>();
		}
	}
	
	private MenuCamera Camera
	{
		get
		{
			if(_camera==null)
			{
				_camera = (MenuCamera)FindObjectOfType(typeof(MenuCamera));
			}
			
			return _camera;
		}
	}
	
	private MenuSettings MenuSettings
	{
		get
		{
			if(_menuSettings==null)
			{
				_menuSettings = (MenuSettings)Resources.Load("MenuSettings",typeof(MenuSettings));
			}
			
			return _menuSettings;
		}
	}
	
	void Update () 
	{
		TokensLeft = HardCurrencyManager.Instance.Amount;
		
		// Without a MenuCamera no ray can be cast, so click handling is skipped, but the balance
		// above still updates.
		if(Camera==null)
			return;
		
		if(_clickEnabled)
		{
			if(Input.GetMouseButtonUp(0))
			{
				Ray ray = Camera.Camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				bool hitCollider = Physics.Raycast(ray,out hit, Mathf.Infinity, (int)MenuSettings.MenuLayers);
				
				if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
				{
					if(!hitCollider)
					{
						// On touch devices, a sphere cast with radius 0.15 retries a ray that
						// missed, giving finger taps some slack.
						hitCollider = Physics.SphereCast(ray,.15f,out hit, Mathf.Infinity, (int)MenuSettings.MenuLayers);
					}
				}
				
				if(hitCollider)
				{
					// A hit on either the text's own collider or the icon opens the shop.
					if(hit.transform == transform || hit.transform == GetComponentInChildren<tk2dSprite>().transform)
					{
						MenuManager.Instance.GotoMenu("Shop");
					}
				}
			}
		}
	}
}
