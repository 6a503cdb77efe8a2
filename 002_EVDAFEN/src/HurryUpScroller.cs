/*
 * Starts hidden. Show places the object 300 pixels below the camera and activates it, and after
 * that each physics step raises it 2 pixels while it follows the camera.
 */
using UnityEngine;

public class HurryUpScroller : MonoBehaviour 
{
	public Camera Camera;
	
	private float _position = 0;
	private float _depth = 0;
	
	private void Start()
	{
		_depth = transform.position.z;
		gameObject.SetActive(false);
	}
	
	private void FixedUpdate () 
	{
		_position += 2f;
		UpdatePosition();
	}
	
	private void UpdatePosition()
	{
		transform.position = Camera.transform.position + new Vector3(0, Converter.PixelToWorld(_position), _depth);
	}
	
	public void Show()
	{
		_position = -300;
		UpdatePosition();
		gameObject.SetActive(true);
	}
}
