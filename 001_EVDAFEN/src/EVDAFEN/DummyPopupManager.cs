/*
 * Popup manager in which every method is empty. No dialog appears, and no message or prompt
 * callback is ever invoked.
 */
using UnityEngine;

namespace EVDAFEN
{
	public class DummyPopupManager : PopupManager
	{
		public DummyPopupManager()
		{
		}

		/// <summary>
		/// Code that waits for pOnResponse or a prompt callback before continuing will not resume
		/// with this manager.
		/// </summary>
		public override void ShowMessageWithButton(string pTitle, string pMsg, string pBtn, MessageCallback pOnResponse)									{}
		public override void ShowMessageWithButtons(string pTitle, string pMsg, string pBtn1, string pBtn2, MessageCallback pOnResponse)	{}

		public override void ShowPrompt(string pTitle, string pMsg, string pPlaceholder, SingleFieldPromptCallback pCallback)												{}
		public override void ShowPromptWithTwoFields(string pTitle, string pMsg, string pPlaceholder1, string pPlaceholder2, DoubleFieldPromptCallback pCallback)	{}

		public override void	ShowPasswordPrompt(string pTitle, string pMsg, string pPlaceholder, DoubleFieldPromptCallback pCallback)											{}

		public override void	ShowLoader(string pText)																																			{}
		public override void	HideLoader()																																						{}
	}
}
