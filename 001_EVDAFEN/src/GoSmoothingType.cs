/// <summary>
/// This enum is used to set how values are smoothed
/// </summary>
public enum GoSmoothingType {
	/// <summary>
	/// Linear interpolation
	/// </summary>
	Lerp,
	/// <summary>
	/// Spherical interpolation
	/// </summary>
	Slerp
}
