namespace Quaravel.DebugTools
{
	/// <summary>
	/// Specify the different kind of components that internal menus might use.
	/// </summary>
	internal enum MenuComponentType
	{
		/// <summary>Background texture</summary>
		Background,
		/// <summary>Button</summary>
		Button,
		/// <summary>Footer texture</summary>
		Footer,
		/// <summary>Header texture</summary>
		Header,
		/// <summary>Generic image</summary>
		Image,
		/// <summary>Generic information line</summary>
		Information,
		/// <summary>Text information line</summary>
		Subtitle,
		/// <summary>Unknown</summary>
		Unknown,
	}
}
