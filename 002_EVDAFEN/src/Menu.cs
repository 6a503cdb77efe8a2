/*
 * A menu screen whose child MenuAnimators are staggered in and out. Start collects the animators,
 * times them, subscribes to aspect changes and registers the menu with MenuManager. Show and Hide
 * switch children and animators instantly, while TweenIn and TweenOut run the staggered
 * transitions. Show and TweenIn also publish ShowInstructions to GamestickMenuInstructions.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

	#region Consts
	public const Menu NoMenu = null;
	#endregion

	#region Members
	public bool IsVisible = true;
	public bool ShowInstructions = true;
	#endregion

	#region Events
	public System.Action OnShow;
	#endregion

	private MenuAnimator[] _animators;
	
	private MenuCamera _camera;

	private MenuSettings _settings;

	#region MonoBehaviours
	private void Awake()
	{
		transform.position = Vector3.zero;
	}

	private void Start()
	{
		_animators = GetComponentsInChildren<MenuAnimator>();
		SetupAnimators();
		MenuManager.Instance.Camera.onAspectChanged += OnAspectChanged;
		MenuManager.Instance.RegisterMenu(this);
	}
	#endregion

	private void OnAspectChanged()
	{
		SetupAnimators();
	}

	private void SetupAnimators()
	{
		// Each animator gets an equal slice of the total time and starts one slice after the
		// previous; e.g. TweenInTime 1 with 3 animators gives speed 0.25 and delays 0, 0.25 and
		// 0.5.
		float inEventSpeed = MenuManager.Instance.MenuSettings.TweenInTime/(_animators.Length+1);
		float outEventSpeed = MenuManager.Instance.MenuSettings.TweenOutTime/(_animators.Length+1);

		foreach (var animator in _animators)
		{
			// Running tweens are stopped first so none continues with its old timing after
			// retiming.
			animator.StopTransitions();
		}

		for (int i=0;i<_animators.Length;i++)
		{
			_animators[i].Setup(inEventSpeed,inEventSpeed*i,outEventSpeed,outEventSpeed*i);
		}
	}

	public void Show()
	{
		GamestickMenuInstructions.IsVisible = ShowInstructions;

		foreach (Transform t in transform)
		{
			t.gameObject.SetActive(true);
		}

		foreach (var animator in _animators)
		{
			animator.Show();
		}
	}

	public void Hide()
	{
		foreach (Transform t in transform)
		{
			t.gameObject.SetActive(false);
		}

		foreach (var animator in _animators)
		{
			animator.Hide();
		}
	}

	public void TweenIn()
	{
		GamestickMenuInstructions.IsVisible = ShowInstructions;

		// Hide everything
		foreach (var animator in _animators)
		{
			// Animators are put into their hidden state before children are activated, so nothing
			// appears fully visible before its transition starts.
			animator.Hide();
		}

		foreach (Transform t in transform)
		{
			t.gameObject.SetActive(true);
		}
		
		foreach (var animator in _animators)
		{
			animator.TransitionIn();
		}

		if (OnShow != null)
		{
			OnShow();
		}
	}

	public void TweenOut()
	{
		foreach (var animator in _animators)
		{
			animator.TransitionOut();
		}
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		
		int pixelHeight = MenuManager.Instance.MenuSettings.PixelHeight;
		float wantedWidth = pixelHeight*MenuManager.Instance.MenuSettings.WantedAspectRatio;
		
		// World units per pixel: orthographic half-height over half the pixel height. The gizmo
		// outlines the wanted-aspect area, offset one unit along -z.
		float ipu = MenuManager.Instance.Camera.Camera.orthographicSize/(pixelHeight/2f);
		
		Gizmos.DrawWireCube(transform.position + (Vector3.back*1),new Vector3(wantedWidth*ipu,pixelHeight*ipu,0));
	}
}
