/*
 * Fades one menu element's alpha between zero and its authored alpha. It works on a tk2dSprite or
 * tk2dTextMesh, or on the renderer's material when neither is present. Menu supplies times and
 * delays through Setup. TransitionIn and TransitionOut start a tween that Update applies every
 * frame, while Show and Hide stop it and snap to the end alpha.
 */
using UnityEngine;
using EVDAFEN;

public class MenuFadeAnimator : MenuAnimator {


	private Material _myMaterial;
	private tk2dSprite _mySprite;
	private tk2dTextMesh _myText;

	private float _inAlpha = 0;
	private float _inTime;
	private float _inDelay;
	private float _outTime;
	private float _outDelay;

	private ScalarTweener _tweener = new ScalarTweener(ScalarTweener.TimescaleMode.TimescaleIndependent);

	#region MonoBehaviours
	// Use this to set up the textures
	private void Awake()
	{
		// Check for sprite
		_mySprite = gameObject.GetComponent<tk2dSprite>();
		if (_mySprite != null)
		{
			_inAlpha = _mySprite.color.a;
		}

		// Check for text
		_myText = gameObject.GetComponent<tk2dTextMesh>();
		if (_myText != null)
		{
			// When both a sprite and text exist, the text's alpha becomes the target because it is
			// read last.
			_inAlpha = _myText.color.a;
		}
		
		// As fallback, check for simple texture
		if (GetComponent<Renderer>() != null && _mySprite == null && _myText == null)
		{
			// Renderer.material returns this renderer's own material instance, so the fade doesn't
			// change other objects sharing the material.
			_myMaterial = GetComponent<Renderer>().material;
			_inAlpha = _myMaterial.color.a;
		}
	}

	private void Update()
	{
		if (_tweener.IsRunning)
		{
			_tweener.Update();
			SetAlpha(_tweener.Value);
		}
	}
	#endregion

	private void SetAlpha(float a)
	{
		// sprite
		if (_mySprite != null)
		{
			_mySprite.color = new Color(_mySprite.color.r,_mySprite.color.g,_mySprite.color.b,a);
		}

		// text
		if (_myText != null)
		{
			_myText.color = new Color(_myText.color.r,_myText.color.g,_myText.color.b,a);
			// Commit rebuilds the text mesh so the new colour shows.
			_myText.Commit();
		}

		// simple texture
		if (_myMaterial != null && _myText == null && _mySprite == null)
		{
			Color c = _myMaterial.color;
			c.a = a;
			_myMaterial.color = c;
		}
	}

	public override void Setup(float inTime, float inDelay, float outTime, float outDelay)
	{
		_inTime = inTime;
		_inDelay = inDelay;
		_outTime = outTime;
		_outDelay = outDelay;
	}

	public override void StopTransitions()
	{
		_tweener.Stop();
	}

	public override void TransitionIn()
	{
		// Alpha is snapped to the start value first, so the element shows that value during the
		// delay instead of its previous alpha.
		SetAlpha(0);
		_tweener.Start(0,_inAlpha,_inDelay,_inTime);
	}

	public override void TransitionOut()
	{
		// Snapping to full alpha means a fade-out always starts from the authored value, even if a
		// fade-in was cut short.
		SetAlpha(_inAlpha);
		_tweener.Start(_inAlpha,0,_outDelay,_outTime);
	}

	public override void Show()
	{
		StopTransitions();
		SetAlpha(_inAlpha);
	}

	public override void Hide()
	{
		StopTransitions();
		SetAlpha(0);
	}
}
