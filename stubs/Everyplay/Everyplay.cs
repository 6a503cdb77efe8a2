// Stand-in for the Everyplay replay-recording SDK: this platform has no recorder, so recording is
// never supported.
public class Everyplay
{
	static Everyplay _sharedInstance;

	public static Everyplay SharedInstance
	{
		get { return _sharedInstance ?? (_sharedInstance = new Everyplay()); }
	}

	public bool IsSupported()
	{
		return false;
	}
}
