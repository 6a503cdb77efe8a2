/*
 * Makes one turn every 0.75 seconds, snapping in 45-degree steps instead of rotating smoothly.
 */
using UnityEngine;

public class LoadSpinner : MonoBehaviour
{
	private float _angle = 0;
	
	private void Update () 
	{
		_angle += Time.deltaTime / 0.75f;
		
		float angle = Mathf.Floor(_angle*8)/8;
		
		transform.localRotation = Quaternion.AngleAxis(angle*360,Vector3.forward);
	}
}
