using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Indicates an outcome of the authorization process.
	/// </summary>
	public enum AuthorizationResult
	{
		/// <summary>
		/// Authorization for this game by the user has been denied.
		/// </summary>
		Denied,

		/// <summary>
		/// Authorization successfully granted.
		/// </summary>
		Granted,

		/// <summary>
		/// The Quaravel client is not installed on the device.
		/// </summary>
		ClientNotInstalled,

		/// <summary>
		/// A communication error occured during authorization.
		/// </summary>
		Error
	}

	/// <summary>
	/// Specifies the required behaviour of an authorization service.
	/// </summary>
	public interface IAuthorizationService
	{
		/// <summary>
		/// Determines whether the Quaravel client is installed on the device.
		/// </summary>
		bool IsClientInstalled { get; }

		/// <summary>
		/// Redirects the user to the app store where the Quaravel client can be installed.
		/// </summary>
		void OpenAppStore();

		/// <summary>
		/// Coroutine that uses an underlying authorization back-end (native or web) to get the user's authorization 
		/// and then successively requests an access token.
		/// </summary>
		/// <returns>Async controller.</returns>
		Async Authorize();

		/// <summary>
		/// Determines whether the authorization process was cancelled.
		/// </summary>
		/// <returns>True if the modal authorization web browser was cancelled.</returns>
		bool WasCancelledByUser();

		/// <summary>
		/// Gets the error message from the last attempt to get an access token.
		/// </summary>
		/// <value>The error message.</value>
		string ErrorMessage { get; }

		/// <summary>
		/// A reference to the current access token.
		/// </summary>
		AccessToken AccessToken { get; }

		/// <summary>
		/// Gets the timeout for long polling while waiting for authorization to complete.
		/// </summary>
		float AuthorizationTimeout { get; }

		/// <summary>
		/// Opens the Quaravel client.
		/// </summary>
		void OpenQuaravel();
	}

}
