using UnityEngine;

/// <summary>
/// Sends Method to Target when a press hits this exact collider, testing every camera.
/// </summary>
public class ColliderButton : MonoBehaviour {

	public Transform Target;
	public string Method;

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			foreach (Camera cam in Camera.allCameras)
			{
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit rayHit = new RaycastHit();
				// Check actual collider instead of transform since we may have multiple colliders for same transform ("3D button")
				if (Physics.Raycast(ray, out rayHit, Mathf.Infinity, 1<<gameObject.layer) && rayHit.collider == GetComponent<Collider>())
				{
					Target.SendMessage(Method);
					// One hit is enough; later cameras are not checked.
					return;
				}
			}
		}
	}
}
