namespace EVDAFEN
{
	public enum QuaravelServer
	{
		Production,
		Test,
		Development
	}

	/// <summary>
	/// The game's build settings: the online server, the tokens given at the first start and the
	/// token rewards for the Quaravel goals.
	/// </summary>
	public class IcyTowerClassicCustomBuildVariables : CustomBuildVariables<IcyTowerClassicCustomBuildVariables>
	{
		public QuaravelServer TargetServer;
		public int StartupHC;
		public int GoalsRewardConnect;
		public int GoalsRewardUpgrade;
		public int GoalsRewardLvl2;
		public int GoalsRewardLvl3;
		public int GoalsRewardLvl4;
		public int GoalsRewardLvl5;
	}
}
