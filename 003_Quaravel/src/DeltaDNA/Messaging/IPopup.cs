using System;
using System.Collections.Generic;

namespace Quaravel.DeltaDNA.Messaging
{
	/// <summary>
	/// Represents an in-game message UI.
	/// </summary>
	internal interface IPopup
	{
		/// <summary>
		/// Triggered before before preparing UI elements.
		/// </summary>
		event EventHandler BeforePrepare;

		/// <summary>
		/// Triggered after preparing UI elements.
		/// </summary>
		event EventHandler AfterPrepare;

		/// <summary>
		/// Triggered before showing the message.
		/// </summary>
		event EventHandler BeforeShow;

		/// <summary>
		/// Triggered before closing the message.
		/// </summary>
		event EventHandler BeforeClose;

		/// <summary>
		/// Triggered after closing the message.
		/// </summary>
		event EventHandler AfterClose;

		/// <summary>
		/// Triggered when dismiss actions occur.
		/// </summary>
		event EventHandler<PopupEventArgs> Dismiss;

		/// <summary>
		/// Triggered when call to action actions occur.
		/// </summary>
		event EventHandler<PopupEventArgs> Action;

		/// <summary>
		/// Prepare the message UI elements.
		/// </summary>
		/// <param name="configuration">Message configuration.</param>
		void Prepare(Dictionary<string, object> configuration);

		/// <summary>
		/// Shows the message.
		/// </summary>
		void Show();

		/// <summary>
		/// Closes the message.
		/// </summary>
		void Close();

		/// <summary>
		/// Triggers the dismiss actions for this message UI.
		/// </summary>
		/// <param name="eventArgs">Ad event arguments.</param>
		void OnDismiss(PopupEventArgs eventArgs);

		/// <summary>
		/// Triggers the action triggered when the player clicks on in-game message CTAs.
		/// </summary>
		/// <param name="eventArgs">Ad event arguments.</param>
		void OnAction(PopupEventArgs eventArgs);
	}
}
