/// <summary>
/// This enum defines what the look at should be.
/// </summary>
public enum GoLookAtType {
	/// <summary>
	/// None
	/// </summary>
	None,
	/// <summary>
	/// The next node in a spline
	/// </summary>
	NextPathNode,
	/// <summary>
	/// The transform of another object
	/// </summary>
	TargetTransform
}
