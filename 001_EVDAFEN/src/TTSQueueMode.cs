/// <summary>
/// Queue modes with fixed values: Flush is 0, Add is 1.
/// </summary>
public enum TTSQueueMode
{
	Flush = 0,
	Add = 1,
}
