/*
 * Contract for one menu element's animation: Menu calls Setup with staggered times and delays,
 * StopTransitions before retiming, TransitionIn and TransitionOut to animate, and Show and Hide to
 * snap.
 */
using UnityEngine;

public abstract class MenuAnimator : MonoBehaviour {

	public abstract void Setup(float inSpeed, float inDelay, float outSpeed, float outDelay);
	public abstract void StopTransitions();
	public abstract void TransitionIn();
	public abstract void TransitionOut();

	public abstract void Show();
	public abstract void Hide();
}
