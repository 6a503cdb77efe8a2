/*
 * Shows one randomly chosen cross-promotion as a menu button and opens its link when that button
 * is pressed. Refresh asks CrossPromotionManager for a weighted random promo and caches it in
 * _activePromo, which the press handler then reads. Refresh hides the whole object when there is
 * no promo; otherwise it scales the button, sets the icon, the colour sprite and the text.
 */
using UnityEngine;
using System.Collections.Generic;
using EVDAFEN;

public class CrossPromotionButton : MonoBehaviour
{
	public MenuSpriteButton Button;
	public tk2dTextMesh ButtonText;
	public tk2dTextMesh GetText;
	public MeshRenderer Icon;
	
	public float ScaleThreshold = 1.3f;
	public float ScaleMultiplyer = 1.0f;
	
	
	private CrossPromotionManager.Promo _activePromo;

	public bool HasPromo {
		get {
			return _activePromo != null;
		}
	}
	
	void Start()
	{
		MenuManager.onButtonClicked += OnButtonPress;
		Refresh();
	}
	
	void Layout()
	{
	    if (MenuManager.Instance.Camera.Camera.aspect < ScaleThreshold)
    	{
        	// Shrinks linearly below the threshold; with threshold 1.3, aspect 1.0 and multiplier
        	// 1 the scale is 1 - 0.3 = 0.7.
        	transform.localScale = Vector3.one * (1f - (ScaleThreshold - MenuManager.Instance.Camera.Camera.aspect) * ScaleMultiplyer);
    	}
    	else
    	{
        	transform.localScale = Vector3.one;
    	}
	}
	
	void OnButtonPress(MenuButton source)
	{
		// The handler is subscribed to every menu button click, so clicks from other buttons are
		// ignored here.
		if (source != Button)
		{
			return;
		}
		
		ItcMetrics.LogEvent("EVDAFENMoreGames", new Dictionary<string, string>() { 
			{ "game", _activePromo.Id }}, ItcMetrics.StandardParams.Default);
		
		WebUtility.OpenURL(_activePromo.LinkURL, false);
	}
	
	public void Refresh()
	{
		_activePromo = CrossPromotionManager.Instance.GetRandomPromo();
		if (_activePromo == null)
		{
			gameObject.SetActive(false);
			return;
		}
		
		Layout();
		
		gameObject.SetActive(true);
		if (_activePromo.Image != null)
		{
			Icon.material.mainTexture = _activePromo.Image;
			Icon.gameObject.SetActive(true);
		}
		else
		{
			Icon.gameObject.SetActive(false);
		}
		
		// Param selects the button sprite only when it is one of the five listed colours; any
		// other value, including null, keeps blue.
		string col = "blue";
		switch (_activePromo.Param)
		{
		case "blue":
		case "pink":
		case "yellow":
		case "white":
		case "black":
			col = _activePromo.Param;
			break;
		}
		
		Button.SetSprite("evdafen_moregames_" + col);
		
		// Text is black on every sprite except the black one, where it turns white.
		Color txtCol = Color.black;
		if (col == "black")
		{
			txtCol = Color.white;
		}
		
        ButtonText.text = _activePromo.Text;
		ButtonText.color = txtCol;
		ButtonText.Commit();

		GetText.color = txtCol;
		GetText.Commit();
	}

}
