/// <summary>
/// This enum is used to determine how a tween should loop
/// </summary>
public enum GoLoopType {
	/// <summary>
	/// Go back to the Start value and go to the End
	/// </summary>
	RestartFromBeginning,
	/// <summary>
	/// Go from the Start value to the End and back to the Start
	/// </summary>
	PingPong
}
