/// <summary>
/// This Enum is used to set the message logging level
/// </summary>
public enum GoLogLevel {
	/// <summary>
	/// No logging
	/// </summary>
	None,
	/// <summary>
	/// Log infomational, warning and error messages
	/// </summary>
	Info,
	/// <summary>
	/// Log only warning and errors
	/// </summary>
	Warn,
	/// <summary>
	/// Only log errors
	/// </summary>
	Error
}
