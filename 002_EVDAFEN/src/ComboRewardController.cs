/*
 * Plays a combo reward. ShowFrame picks the sprite frame, the sound and a particle burst.
 * FixedUpdate then grows and spins the sprite over its first 20 steps, holds it, shrinks it over
 * the last 10 and hides the object.
 */
using UnityEngine;
using System.Collections.Generic;
using EVDAFEN;

public class ComboRewardController : MonoBehaviour
{
    public GameController Game;
    public ParticleSystem MyParticleEmitter;
    public tk2dSprite Sprite;
    float _currentScale;
    int _lifetime;

    [SerializeField]
    private List<AudioClip> Sounds = default(List<AudioClip>);

    void Start()
    {			
    }

    void UpdateGfx()
    {
        Sprite.transform.localScale = Vector3.one * _currentScale;
        Sprite.transform.localRotation = Quaternion.Euler(0, 0, _currentScale * 360);
        transform.localPosition = Converter.PixelToWorld(Vector3.up * -80 + Vector3.back * 110);
    }
	
	void FixedUpdate () {
        UpdateGfx();

	    // Lifetimes 80 to 61 give 20 steps of 0.05, so the scale goes from 0 to 1, a full turn of
	    // rotation.
	    if (_lifetime > 60)
	    {
	        _currentScale += 0.05f;
	    }

        // Lifetimes 10 to 1 give 10 steps of 0.1, bringing the scale back to 0 before the object
        // is hidden.
        if (_lifetime <= 10)
        {
            _currentScale -= 0.1f;
        }

	    _lifetime--;

	    if (_lifetime <= 0)
	    {
            gameObject.SetActive(false);
	    }
	}

    public void ShowFrame(int pFrame)
    {
        Sprite.spriteId = pFrame;
        _currentScale = 0;
        _lifetime = 80;
        // Frames 2 and below emit nothing, and frame 5 emits 48 particles.
        MyParticleEmitter.Emit(Mathf.Max(0, (pFrame - 2) * 16));
        UpdateGfx();
        // Sounds needs an entry at index pFrame.
        Audio.Play(Sounds[pFrame]);
        gameObject.SetActive(true);
    }
}
