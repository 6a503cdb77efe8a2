namespace Quaravel.Marketing
{
	/// <summary>
	/// Indicates how the game was connected to Quaravel.
	/// </summary>
	internal enum ConnectSource
	{
		/// <summary>
		/// Connected through the Quaravel app.
		/// </summary>
		appswitch,
		/// <summary>
		/// Connected through a modal web browser.
		/// </summary>
		weblogin,
		/// <summary>
		/// Connect from within App Store prior to redirection.
		/// </summary>
		download
	};
}
