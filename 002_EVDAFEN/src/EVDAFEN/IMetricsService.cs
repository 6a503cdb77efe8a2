namespace EVDAFEN
{
	/// <summary>
	/// The analytics provider that Services hands out.
	/// </summary>
	public interface IMetricsService
	{
		void Initialize();
	}
}
