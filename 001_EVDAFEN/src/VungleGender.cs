/// <summary>
/// Gender values with fixed codes; VungleManagerAndroid casts integers to this type.
/// </summary>
public enum VungleGender
{
	None = -1,
	Male = 0,
	Female = 1,
}
