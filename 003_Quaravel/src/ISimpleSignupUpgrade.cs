namespace Quaravel
{
	/// <summary>
	/// Indicates an outcome of the simple signup upgrade process.
	/// </summary>
	public enum SimpleSignupUpgradeResult
	{
		/// <summary>
		/// Upgrade successfully completed.
		/// </summary>
		Succeeded,

		/// <summary>
		/// Upgrade failed.
		/// </summary>
		Failed,

		/// <summary>
		/// Upgrade cancelled by user.
		/// </summary>
		Cancelled
	}

	/// <summary>
	/// Specifies the required behaviour of a Simple Signup Upgrade back-end.
	/// </summary>
	public interface ISimpleSignupUpgrade
	{
		/// <summary>
		/// Upgrade to a registered account by prompting the user to enter a new email address and password.
		/// </summary>
		/// <returns>A task holding the outcome: success, failed or cancelled.</returns>
		Async<SimpleSignupUpgradeResult> UpgradeUsingWebView(AccessToken pAccessToken, string pClientId, string pUrlSuffix);
	}
}
