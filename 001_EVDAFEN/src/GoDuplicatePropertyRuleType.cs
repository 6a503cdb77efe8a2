/// <summary>
/// This enum is used when you want to change how it is handled when you tween the same property twice.
/// </summary>
public enum GoDuplicatePropertyRuleType {
	/// <summary>
	/// The default setting
	/// </summary>
	None,
	/// <summary>
	/// This setting will remove the running tween on the property and add this tween as a new one.
	/// </summary>
	RemoveRunningProperty,
	/// <summary>
	/// This setting will ensure that no other tween can be created on the same object's same property (even from another Nar).
	/// </summary>
	DontAddCurrentProperty
}
