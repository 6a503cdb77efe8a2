/*
 * Turns touches, plus the left mouse button in the editor, inside a TouchSize rectangle around
 * this object into a held state read through IsDown. When a press begins inside, it can also send
 * TouchMessage to TouchTarget. The rectangle is projected to the screen through Camera on each
 * frame, and the result drives the optional highlight.
 */
using UnityEngine;

public class TouchControlButton : MonoBehaviour
{
	public Camera Camera;
	public TouchHighlight Highlight;
	public Vector2 TouchSize;
	public GameObject TouchTarget;
	public string TouchMessage;
	
	private bool _isDown;
	
	/// <summary>
	/// False while the object is inactive in the hierarchy, so a hidden button never reads as
	/// pressed.
	/// </summary>
	public bool IsDown { get { return gameObject.activeInHierarchy && _isDown;}}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(transform.position, new Vector3(TouchSize.x, TouchSize.y, 0.01f));
	}
	
	void Update ()
	{
		// Corners are projected each frame so the area follows the object and camera; min edges
		// count as inside, max edges don't.
		Vector3 screenPointMin = Camera.WorldToScreenPoint(transform.position + new Vector3(-(TouchSize.x/2),-(TouchSize.y/2)));
		Vector3 screenPointMax = Camera.WorldToScreenPoint(transform.position + new Vector3((TouchSize.x/2),(TouchSize.y/2)));

		// Reset each frame, so the held state reflects only current input.
		_isDown = false;
		foreach (Touch touch in Input.touches)
		{
			if (touch.position.x >= screenPointMin.x && touch.position.x < screenPointMax.x)
			{
				if (touch.position.y >= screenPointMin.y && touch.position.y < screenPointMax.y)
				{
					// Sent once, on the frame a touch begins inside the area.
					if (touch.phase == TouchPhase.Began && TouchTarget != null && !string.IsNullOrEmpty(TouchMessage))
					{
						TouchTarget.SendMessage(TouchMessage);
					}
					// Ended or cancelled touches don't hold the button, and the break stops at the
					// first holding touch, so a second touch beginning in the same frame sends no
					// message.
					if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
					{
						_isDown = true;
						break;
					}
				}
			}
		}
		
		if (Application.isEditor)
		{
			// In the editor the mouse is checked after touches and can only add to their result.
			if (Input.mousePosition.x >= screenPointMin.x && Input.mousePosition.x < screenPointMax.x)
			{
				if (Input.mousePosition.y >= screenPointMin.y && Input.mousePosition.y < screenPointMax.y)
				{
					if (Input.GetMouseButton(0))
					{
						_isDown = true;
					}

					if (Input.GetMouseButtonDown(0) && TouchTarget != null && !string.IsNullOrEmpty(TouchMessage))
					{
						TouchTarget.SendMessage(TouchMessage);
					}
				}
			}
		}

		if (Highlight != null)
		{
			Highlight.IsHighlighted = _isDown;
		}
	}
}
