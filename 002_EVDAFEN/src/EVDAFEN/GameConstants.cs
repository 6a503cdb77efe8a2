namespace EVDAFEN
{
	/// <summary>
	/// Named values stored in the profile and stats. The control methods are the stored values of
	/// PlayerProfile.ControlMethod, so saved profiles keep their meaning.
	/// </summary>
	public static class GameConstants
	{
		public static class ControlMethods
		{
			public const int Touch_Right = PlayerProfile.ControlMethod.Swapped;
			public const int Tilt = PlayerProfile.ControlMethod.Tilt;
			/// <summary>
			/// Tilt moves the player, so the HUD gives the whole screen to the jump button.
			/// </summary>
			public const int Joystick = PlayerProfile.ControlMethod.Tilt;
		}

		/// <summary>
		/// Speed-up record indices, as PlayerProfile.Rank reads them.
		/// </summary>
		public static class SpeedDashChallengeTypes
		{
			public const int ClockChallenge = 1;
		}
	}
}
