/*
 * Ad manager that marks itself unavailable on either Initialize call and otherwise does nothing:
 * it reports no video and sound as off, and ignores display calls.
 */
namespace EVDAFEN
{
	public class VungleManagerDummy : VungleManager
	{
		public override void Initialize(string appId)
		{
			IsAvailable = false;
		}
		public override void Initialize(string appId, int age, Gender gender)
		{
			IsAvailable = false;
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
