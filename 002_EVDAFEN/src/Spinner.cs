/*
 * Rotates the object 400 degrees per second about the negative Z axis.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
	void Update ()
    {
        transform.Rotate(Vector3.back, 400 * Time.deltaTime);
	}
}
