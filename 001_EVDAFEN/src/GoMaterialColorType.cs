/// <summary>
/// This Enum indicates which part of the material to update when tweening on a color channel
/// </summary>
public enum GoMaterialColorType {
	/// <summary>
	/// This updates the primary color
	/// </summary>
	Color,
	/// <summary>
	/// This updates the specular color
	/// </summary>
	SpecColor,
	/// <summary>
	/// This updates the emissive color
	/// </summary>
	Emission,
	/// <summary>
	/// This updates the reflective color
	/// </summary>
	ReflectColor
}
