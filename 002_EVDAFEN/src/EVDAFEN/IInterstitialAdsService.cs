using System;

namespace EVDAFEN
{
	/// <summary>
	/// The fullscreen ad provider that Services hands out.
	/// </summary>
	public interface IInterstitialAdsService
	{
		bool IsAvailable { get; }
		void PrepareAd(string pAdLocation, AdManager.AdType pType);
		bool HasPreparedAd(string pAdLocation, AdManager.AdType pType);
		void ShowAd(string pAdLocation, AdManager.AdType pType, int pPosition, Action pOnClosed);
	}
}
