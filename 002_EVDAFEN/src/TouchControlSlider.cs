/*
 * Reads one finger on a rectangular touch area and reports whether it is on the left or right
 * half. A finger is tracked by id from the frame it begins inside the area until it lifts or
 * leaves. The matching highlight lights accordingly.
 */
using UnityEngine;

public class TouchControlSlider : MonoBehaviour {
	
	public Camera Camera;
	public TouchHighlight HighlightLeft;
	public TouchHighlight HighlightRight;
	
	public Vector2 TouchSize;

	/// <summary>
	/// -1 means no finger is tracked; _direction is -1 for left, 1 for right and 0 for none.
	/// </summary>
	private int _trackingFinger = -1;
	private int _direction=0;

	public bool IsLeftDown { get{ return _direction<0;}}
	public bool IsRightDown { get {return _direction>0;}}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(transform.position, new Vector3(TouchSize.x, TouchSize.y, 0.01f));
	}
	
	void Update ()
	{
		Vector3 screenPointMin = Camera.WorldToScreenPoint(transform.position + new Vector3(-(TouchSize.x/2),-(TouchSize.y/2)));
		Vector3 screenPointMax = Camera.WorldToScreenPoint(transform.position + new Vector3((TouchSize.x/2),(TouchSize.y/2)));

		bool anyTouchIn = false;
		foreach (Touch touch in Input.touches)
		{
			float screenPointAtHalfX = (screenPointMax.x+screenPointMin.x) / 2;
			if (touch.position.x >= screenPointMin.x && touch.position.x < screenPointMax.x)
			{
				if (touch.position.y >= screenPointMin.y && touch.position.y < screenPointMax.y)
				{
					// A new touch beginning inside takes over from any tracked finger, and the
					// loop stops there.
					if (_trackingFinger != touch.fingerId && touch.phase == TouchPhase.Began)
					{
						_trackingFinger = touch.fingerId;
						// Touches at or right of the midpoint count as right.
						_direction = touch.position.x >= screenPointAtHalfX ? 1 : -1;
						anyTouchIn = true;
						break;
					}
					else if (_trackingFinger == touch.fingerId)
					{
						// The tracked finger counts only while moving or stationary inside the
						// area.
						if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
						{
							_direction = touch.position.x >= screenPointAtHalfX ? 1 : -1;
							anyTouchIn = true;
							continue;
						}
					}
					
				}
			}
		}
		
		// With no qualifying touch this frame, tracking clears, so a finger sliding back in
		// doesn't count until a new press begins inside.
		if (anyTouchIn == false)
		{
			_trackingFinger = -1;
			_direction = 0;
		}

		if (HighlightLeft != null)
		{
			HighlightLeft.IsHighlighted = _direction < 0;
		}
		
		if (HighlightRight != null)
		{
			HighlightRight.IsHighlighted = _direction > 0;
		}
	}
}
