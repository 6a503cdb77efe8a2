namespace Quaravel
{
	/// <summary>
	/// Provides information about the version number of the SoldeNo assembly.
	/// </summary>
	internal static class AssemblyVersionInfo
	{
		internal const int Major = 1;
		internal const int Minor = 4;
		/// <summary>
		/// VersionNumber gives "final" the rank 1 when it compares revisions.
		/// </summary>
		internal const string Revision = AssemblyVersionInfo.ReleaseRevisionName;

		internal const string ReleaseRevisionName = "final";
	}
}
