/*
 * iOS ad manager whose members all do nothing: Initialize leaves IsAvailable as it was, no video
 * is ever reported, sound reads false and display calls are ignored.
 */
namespace EVDAFEN {
	
	public class VungleManagerIOS : VungleManager
	{
		public override void Initialize(string appId)
		{
		}

		public override void Initialize(string appId, int age, Gender gender)
		{
		}

		public override bool IsVideoAvailable
		{
			get { return false; }
		}

		public override bool IsSoundEnabled
		{
			get { return false; }
			set {}
		}

		public override void DisplayAdvert()
		{
		}

		public override void DisplayIncentivizedAdvert(bool showCloseButton)
		{
		}

		public override void DisplayIncentivizedAdvert(bool showCloseButton, string name)
		{
		}
	}
}
