/// <summary>
/// This enum is used to indicate when a tween should update
/// </summary>
public enum GoUpdateType {
	/// <summary>
	/// Update with the Unity's Update loop
	/// </summary>
	Update, 
	/// <summary>
	/// Update with Unity's LateUpdate loop
	/// </summary>
	LateUpdate, 
	/// <summary>
	/// Update with Unity's FixedUpdate loop
	/// </summary>
	FixedUpdate, 
	/// <summary>
	/// Update independent of the timescale (e.g. when the game is paused)
	/// </summary>
	TimeScaleIndependentUpdate
}
