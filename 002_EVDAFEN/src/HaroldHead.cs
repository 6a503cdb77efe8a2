/*
 * Sways the head up to 10 degrees and bobs it up to 0.03 units around its parent's origin.
 * Meanwhile the mouth sprite switches to a random frame every half second to one second.
 */
using UnityEngine;

public class HaroldHead : MonoBehaviour
{
    public tk2dAnimatedSprite Mouth;
    private float _speed = 0.5f;
    private float _rotationTimer = 0;
    private float _yTimer = 0;

    private void Start()
    {
        RandomMouth();
    }

    private void RandomMouth()
    {
        // The integer Random.Range excludes 4, so only frames 0 to 3 are used.
        Mouth.SetFrame(Random.Range(0, 4));
        Invoke("RandomMouth", Random.Range(0.5f, 1f));
    }

    private void Update()
    {
        _rotationTimer += Time.deltaTime * 8 * _speed;
        _yTimer += Time.deltaTime * 14 * _speed;

        transform.localRotation = Quaternion.Euler(0, 0, Mathf.Cos(_rotationTimer) * 10);
        transform.localPosition = Vector3.up * (Mathf.Sin(_yTimer) * .03f);
    }
}
