/*
 * Each frame sets VisualProgress's x scale to Progress times MAX_SCALE and shifts it so the bar
 * grows from the left edge, or from the right in right-to-left cultures.
 */
using System;
using UnityEngine;
using Quaravel.Localisation;

public class QuaravelProgressBar : MonoBehaviour
{
	public float Progress;
	public Transform VisualProgress;

	const float MAX_SCALE = .776875f;
	
	void Start()
	{
	}
	
	void Update()
	{
		VisualProgress.localScale = new Vector3(Progress * MAX_SCALE, VisualProgress.localScale.y, VisualProgress.localScale.z);

		if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
		{
			VisualProgress.localPosition = new Vector3(MAX_SCALE - (VisualProgress.localScale.x / 2f) + 0.017f, 0.01540186f, -0.1f);
		}
		else
		{
			VisualProgress.localPosition = new Vector3(VisualProgress.localScale.x / 2f + 0.017f, 0.01540186f, -0.1f);
		}
	}
}
