using System;

/// <summary>
/// This enum determines what types of shakes to apply during a shake action.
/// </summary>
[Flags]
public enum GoShakeType
{
	/// <summary>
	/// Shake the position.
	/// </summary>
	Position = 0x00000001,
	/// <summary>
	/// Shake the scale.
	/// </summary>
	Scale = 0x00000002,
	/// <summary>
	/// Shake the rotation.
	/// </summary>
	Eulers = 0x00000004
}
