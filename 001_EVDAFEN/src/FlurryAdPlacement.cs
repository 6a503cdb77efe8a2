/// <summary>
/// Where an ad appears: bottom banner, top banner or full screen.
/// </summary>
public enum FlurryAdPlacement
{
	BannerBottom = 0,
	BannerTop = 1,
	FullScreen = 2,
}
