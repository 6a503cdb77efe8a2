/// <summary>
/// This enum is used to set the type of spline to use
/// </summary>
public enum GoSplineType {
	/// <summary>
	/// A linear spline (plus standard easing)
	/// </summary>
	StraightLine,
	/// <summary>
	/// A spline with a single control point
	/// </summary>
	QuadraticBezier,
	/// <summary>
	/// A spline with two control points
	/// </summary>
	CubicBezier,
	/// <summary>
	/// A spline that interpolates between points. Control points are not used.
	/// </summary>
	CatmullRom
}
