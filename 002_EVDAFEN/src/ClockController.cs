/*
 * Drives the game clock. Once started, the pointer turns 0.24 degrees per fixed step, and each
 * full turn speeds up the camera and shakes the clock. After Explode, the pointer spins 15 degrees
 * per step with constant shake, and StopClock no longer stops it. Restart clears all state, and
 * StartClock also starts the camera scrolling.
 */
using System;
using EVDAFEN;
using UnityEngine;

public class ClockController : MonoBehaviour
{
    float _pointerAngle = 0;
    public GameController Game;
    public Transform ShakeContainer;
    public Transform PointerTransform;
    public HurryUpScroller HurryUpScroller;
    public AudioClip SndRing;
    public AudioClip SndHurry;

    bool _exploded;
    bool _started;
    int _shakeTicker = 0;

    void Start()
    {
        Restart();
    }

    public void Restart()
    {
        _pointerAngle = 0;
        _exploded = false;
        _started = false;
        _shakeTicker = 0;
    }

    void FixedUpdate()
    {
        if (_started && !_exploded)
        {
            _pointerAngle -= 0.24f;
            // One full turn takes 1500 fixed steps (360 / 0.24).
            if (_pointerAngle < -360)
            {
                _pointerAngle += 360;
                Game.Camera.IncreaseSpeed();
                _shakeTicker = 80;
            }
        }

        if (_exploded)
        {
            _pointerAngle += 15;
            // Resetting the ticker every step keeps the shake going at 59 / 15 = 3 for as long as
            // the clock stays exploded.
            _shakeTicker = 60;
        }

        PointerTransform.localRotation = Quaternion.Euler(0, 0, _pointerAngle);

        if (_shakeTicker > 0)
        {
            _shakeTicker--;
            // A ticker of 80 drops to 79, giving a shake of 5, and this falls to 0 as the ticker
            // runs down. The integer Random.Range excludes its max, so the offset spans -5 to 4
            // before scaling.
            int amountOfShake = _shakeTicker / 15;
            Vector3 shakePos = Vector3.zero;
            shakePos.x += UnityEngine.Random.Range(-amountOfShake, amountOfShake) / 320f;
            shakePos.y += UnityEngine.Random.Range(-amountOfShake, amountOfShake) / 240f;
            ShakeContainer.localPosition = shakePos;
        }
        else
        {
            ShakeContainer.localPosition = Vector3.zero;
        }
    }

    public void Ring()
    {
        Audio.Play("ClockRing", SndRing);
        Audio.Play("Hurry", SndHurry);
        HurryUpScroller.Show();
    }

    public void Explode()
    {
        if (!_exploded)
        {
            _exploded = true;
        }
    }

    public void StartClock()
    {
        if (!_started)
        {
            _started = true;
            Game.Camera.StartScrolling();
        }
    }

    public void StopClock()
    {
        if (!_exploded)
        {
            _started = false;
        }
    }
}
