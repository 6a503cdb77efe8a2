/// <summary>
/// Default audience choices, numbered 0 to 3, from NONE to EVERYONE.
/// </summary>
public enum FacebookSessionDefaultAudience
{
	NONE = 0,
	ONLY_ME = 1,
	FRIENDS = 2,
	EVERYONE = 3,
}
