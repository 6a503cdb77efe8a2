/*
 * Lays out instruction hints side by side, sizes a sliced background container to fit them, and
 * keeps the group horizontally scaled with the menu camera's aspect ratio. Start places the hints,
 * subscribes to the camera's aspect event, applies it once and hides the container. OnDestroy
 * removes the subscription, and Update hides the container whenever the static IsVisible flag is
 * false.
 */
using UnityEngine;

public class GamestickMenuInstructions : MonoBehaviour {
	public Transform[] Instructions;
	public tk2dSlicedSprite Container;
	public static bool IsVisible = false;

	private MenuCamera _menuCamera;

	private Vector3 _orgPosition;

	private void Start()
	{
		_orgPosition = transform.localPosition;

		// Align the hints, put one on the left, the other on the right
		float offset = 0.15f;
		float posX = 0;
		for (int i=0;i<Instructions.Length;i++)
		{
			if (i == 0)
			{
				posX = Instructions[i].transform.localPosition.x;
			}

			// Measure width of instructions
			tk2dTextMesh[] textMeshes = Instructions[i].GetComponentsInChildren<tk2dTextMesh>();
			
			float textWidth = 0;
			foreach (tk2dTextMesh textMesh in textMeshes)
			{
				if (textMesh.GetComponent<Renderer>().bounds.size.x > textWidth)
				{
					textWidth = textMesh.GetComponent<Renderer>().bounds.size.x;
				}
			}
			
			Instructions[i].transform.localPosition = new Vector3(posX,Instructions[i].transform.localPosition.y,Instructions[i].transform.localPosition.z);
			
			// Each hint starts where the previous one's widest text mesh ended, plus a 0.15 gap;
			// e.g. starting at 0 with widths 0.4 and 0.3, the second hint is placed at 0.55.
			posX += textWidth + offset;
		}
		posX -= offset;
		posX += 0.11f;

		// The trailing gap is removed and 0.11 padding added before the width is multiplied by 320
		// for the container; the height is kept.
		Container.dimensions = new Vector2(posX*320, Container.dimensions.y);

		_menuCamera = (MenuCamera)FindObjectOfType(typeof(MenuCamera));
		_menuCamera.onAspectChanged += OnAspectChanged;
		OnAspectChanged();

		Container.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		if (_menuCamera != null)
		{
			_menuCamera.onAspectChanged -= OnAspectChanged;
		}
	}
	
	private void Update()
	{
		if (!IsVisible && Container.gameObject.activeSelf)
		{
			Container.gameObject.SetActive(false);
		}
	}

	private void OnAspectChanged()
	{
		float scale = MenuManager.Instance.Camera.Camera.aspect/MenuManager.Instance.MenuSettings.WantedAspectRatio;
		// Only x is scaled, by actual over wanted aspect, and always from the position saved in
		// Start, so repeated aspect changes don't compound.
		transform.localPosition = new Vector3(_orgPosition.x*scale,_orgPosition.y,_orgPosition.z);
	}


}
