/// <summary>
/// This enum indicates the state of a tween.
/// </summary>
public enum GoTweenState {
	/// <summary>
	/// The tween is running
	/// </summary>
	Running,
	/// <summary>
	/// The tween is paused
	/// </summary>
	Paused,
	/// <summary>
	/// The tween is complete
	/// </summary>
	Complete,
	/// <summary>
	/// The tween has been destroyed
	/// </summary>
	Destroyed
}
