/*
 * Shows a translucent sprite while highlighted: turning on jumps to full alpha of 0.3, and turning
 * off fades to zero over 0.1 through a tweener ticked in Update.
 */
using UnityEngine;
using EVDAFEN;

public class TouchHighlight : MonoBehaviour
{
	private const float MaxAlpha = 0.3f;
	
	private tk2dSprite _sprite;

	private bool _isHighlighted;
	
	private ScalarTweener _fader = new ScalarTweener(ScalarTweener.TimescaleMode.Normal);

	public bool IsHighlighted
	{
		get{return _isHighlighted;}
		set
		{
			// Only changes act, so setting the same value every frame doesn't restart the fade.
			if (_isHighlighted != value)
			{
				_isHighlighted = value;
				if( _isHighlighted)
				{
					_fader.Stop();
					SetAlpha(1);
				} 
				else 
				{
					_fader.Start(1, 0, 0.1f);
				}
			}
		}
	}
	
	void Awake()
	{
		_sprite = GetComponent<tk2dSprite>();
	}
	
	void Start ()
	{
		SetAlpha(0);
	}
	
	void Update ()
	{
		if (_fader.IsRunning)
		{
			_fader.Update();
			SetAlpha(_fader.Value);
		}
	}
	
	private void SetAlpha(float pValue)
	{
		Color color = _sprite.color;
		// Input 1 maps to alpha 0.3.
		color.a = pValue*MaxAlpha;
		_sprite.color = color;
	}
}
