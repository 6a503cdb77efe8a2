/*
 * Shows a themed character sprite and, while animations are enabled, steps it every 10 physics
 * ticks through a four-entry frame sequence. SetTheme switches the sprite collection and restarts
 * at frame 1, and Hide deactivates the sprite object.
 */
using UnityEngine;

public class CharacterPreviewer : MonoBehaviour {

	#region Inspector Vars
	[SerializeField] private tk2dSprite _characterSprite;
	#endregion

	#region Private Variables
	private int [] _animation;
	private int _tick;
	[SerializeField] private bool _enableAnimations = true;
	private int _currentFrame = 1;
	#endregion

	#region Monobehaviour Methods
	private void Start()
	{
		_animation = new int[] {1,10,1,11};
		_tick = 0;
	}
	#endregion

	public void SetTheme(CharacterTheme pTheme)
	{
		_characterSprite.gameObject.SetActive(true);
		_characterSprite.SetSprite(pTheme.ThemeCollectionData, 1);
		_currentFrame = 1;
	}

	public void Hide()
	{
		_characterSprite.gameObject.SetActive(false);
	}

	private void FixedUpdate()
	{
		if (!_enableAnimations)
		{
			return;
		}

		_tick++;
		if (_tick % 10 == 0)
		{
			_currentFrame++;
			// _currentFrame is 1-based, so it wraps from 5 back to 1 after the fourth entry.
			if (_currentFrame > _animation.Length)
			{
				_currentFrame = 1;
			}
		}

		// Sequence values are 1-based sprite ids, so 1 is subtracted to get the id; e.g. frame 2
		// reads 10 and sets spriteId 9.
		_characterSprite.spriteId = _animation[_currentFrame-1] - 1;
	}
}
