/// <summary>
/// This Enum is used to indicate how you want the tween to ease in and out
/// </summary>
public enum GoEaseType {
	/// <summary>
	/// Default, no easing
	/// </summary>
	Linear, 
	/// <summary>
	/// Sine ease in
	/// </summary>
	SineIn, 
	/// <summary>
	/// Sine ease out
	/// </summary>
	SineOut, 
	/// <summary>
	/// Sine ease in/out
	/// </summary>
	SineInOut,
	/// <summary>
	/// Quadratic ease in
	/// </summary>
	QuadIn, 
	/// <summary>
	/// Quadratic ease out
	/// </summary>
	QuadOut, 
	/// <summary>
	/// Quadratic ease in/out
	/// </summary>
	QuadInOut,
	/// <summary>
	/// Cubic ease in
	/// </summary>
	CubicIn, 
	/// <summary>
	/// Cubic ease out
	/// </summary>
	CubicOut, 
	/// <summary>
	/// Cubic ease in/out
	/// </summary>
	CubicInOut,
	/// <summary>
	/// Quartic ease in
	/// </summary>
	QuartIn, 
	/// <summary>
	/// Quartic ease out
	/// </summary>
	QuartOut, 
	/// <summary>
	/// Quartic ease in/out
	/// </summary>
	QuartInOut,
	/// <summary>
	/// Quintic ease in
	/// </summary>
	QuintIn, 
	/// <summary>
	/// Quintic ease out
	/// </summary>
	QuintOut, 
	/// <summary>
	/// Quintic ease in/out
	/// </summary>
	QuintInOut,
	/// <summary>
	/// Exponential ease in
	/// </summary>
	ExpoIn, 
	/// <summary>
	/// Exponential ease out
	/// </summary>
	ExpoOut, 
	/// <summary>
	/// Exponential ease in/out
	/// </summary>
	ExpoInOut,
	/// <summary>
	/// Circular ease in
	/// </summary>
	CircIn, 
	/// <summary>
	/// Circular ease out
	/// </summary>
	CircOut, 
	/// <summary>
	/// Circular ease in/out
	/// </summary>
	CircInOut,
	/// <summary>
	/// Elastic ease in
	/// </summary>
	ElasticIn, 
	/// <summary>
	/// Elastic ease out
	/// </summary>
	ElasticOut, 
	/// <summary>
	/// Elastic ease in/out
	/// </summary>
	ElasticInOut,
	/// <summary>
	/// Back ease in
	/// </summary>
	BackIn, 
	/// <summary>
	/// Back ease out
	/// </summary>
	BackOut, 
	/// <summary>
	/// Back ease in/out
	/// </summary>
	BackInOut,
	/// <summary>
	/// Bounce ease in
	/// </summary>
	BounceIn, 
	/// <summary>
	/// Bounce ease out
	/// </summary>
	BounceOut, 
	/// <summary>
	/// Bounce ease in/out
	/// </summary>
	BounceInOut
}
