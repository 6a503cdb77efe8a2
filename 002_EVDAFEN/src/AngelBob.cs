/*
 * Sways the object up to 7 degrees about its Z axis and bobs it up to 0.015 units around its
 * starting local position, each on its own sine cycle.
 */
using UnityEngine;

public class AngelBob : MonoBehaviour
{
    private float _speed = 0.45f;
    private float _rotationTimer = 0;
    private float _yTimer = 0;
    private Vector3 _startPos;

    private void Start()
    {
        _startPos = transform.localPosition;
    }

    private void Update()
    {
        _rotationTimer += Time.deltaTime * 8 * _speed;
        _yTimer += Time.deltaTime * 14 * _speed;

        transform.localRotation = Quaternion.Euler(0, 0, Mathf.Cos(_rotationTimer) * 7);
        transform.localPosition = _startPos + Vector3.up * (Mathf.Sin(_yTimer) * .015f);
    }
}
