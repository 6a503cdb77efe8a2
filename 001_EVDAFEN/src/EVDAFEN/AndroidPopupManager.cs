/*
 * Shows native Android alerts and text prompts through the Etcetera plugin and routes the plugin's
 * static events back to the caller. The constructor creates a GameObject carrying
 * EtceteraAndroidManager and subscribes four handlers. Each Show call stores its callback, and for
 * alerts the button labels, before opening the dialog. The matching handler then invokes that
 * callback once and clears it, so only one pending callback of each kind is tracked and a new call
 * overwrites an unanswered one. The loader methods do nothing.
 */
using UnityEngine;

namespace EVDAFEN
{
	public class AndroidPopupManager : PopupManager
	{
		/// <summary>
		/// Each callback belongs to the dialog currently open; null means none is pending and
		/// plugin events are ignored.
		/// </summary>
		private MessageCallback				_messageCallback;
		private SingleFieldPromptCallback	_singlePromptCallback;
		private DoubleFieldPromptCallback	_doublePromptCallback;

		/// <summary>
		/// The labels map the clicked button's text back to an index, since the plugin reports the
		/// label and not a position.
		/// </summary>
		private string						_buttonLabel1;
		private string						_buttonLabel2;

		public AndroidPopupManager()
		{
			// Every instance creates its own host object and subscribes to the static events, so
			// two instances would both receive each event.
			GameObject temp				= new GameObject("EtceteraAndroidManager");
			temp.AddComponent< EtceteraAndroidManager >();

			EtceteraAndroidManager.alertButtonClickedEvent				+= OnAlertButtonClicked;
			EtceteraAndroidManager.promptFinishedWithTextEvent			+= OnSinglePromptEntered;
			EtceteraAndroidManager.twoFieldPromptFinishedWithTextEvent	+= OnDoublePromptEntered;
			EtceteraAndroidManager.promptCancelledEvent					+= OnPromptCancelled;
		}

		private void	OnAlertButtonClicked(string pButton)
		{
			if(_messageCallback != null)
			{
				// Example: with buttons "Yes" and "No", clicking "No" gives 1 and an unmatched
				// label gives -1; if both labels are equal, the second check wins and gives 1.
				int buttonId = -1;

				if(pButton == _buttonLabel1)	buttonId = 0;
				if(pButton == _buttonLabel2)	buttonId = 1;

				_messageCallback(buttonId);

				// The callback is cleared after it runs so that a later alert event cannot fire it
				// again.
				_messageCallback	= null;
			}
		}

		private void	OnSinglePromptEntered(string pText)
		{
			if(_singlePromptCallback != null)
			{
				_singlePromptCallback(true, pText);

				_singlePromptCallback = null;
			}
		}

		private void	OnDoublePromptEntered(string pText1, string pText2)
		{
			if(_doublePromptCallback != null)
			{
				_doublePromptCallback(true, pText1, pText2);

				_doublePromptCallback = null;
			}
		}

		/// <summary>
		/// The cancel event does not say which prompt was open, so every pending prompt callback
		/// gets false with null text.
		/// </summary>
		private void	OnPromptCancelled()
		{
			if(_singlePromptCallback != null)
			{
				_singlePromptCallback(false, null);
			}
			if(_doublePromptCallback != null)
			{
				_doublePromptCallback(false, null, null);
			}
			
			_singlePromptCallback = null;
			_doublePromptCallback = null;
		}

		public override void ShowMessageWithButton(string pTitle, string pMsg, string pBtn, MessageCallback pOnResponse)
		{
			_buttonLabel1		= pBtn;
			_messageCallback	= pOnResponse;

			EtceteraAndroid.showAlert(pTitle, pMsg, pBtn);
		}

		public override void ShowMessageWithButtons(string pTitle, string pMsg, string pBtn1, string pBtn2, MessageCallback pOnResponse)
		{
			_buttonLabel1		= pBtn1;
			_buttonLabel2		= pBtn2;
			_messageCallback	= pOnResponse;

			EtceteraAndroid.showAlert(pTitle, pMsg, pBtn1, pBtn2);
		}

		public override void ShowPrompt(string pTitle, string pMsg, string pPlaceholder, SingleFieldPromptCallback pCallback)
		{
			_singlePromptCallback = pCallback;
			
			// The input field starts with empty text, and the OK and Cancel labels come from
			// LanguageManager keys.
			EtceteraAndroid.showAlertPrompt(pTitle, pMsg, pPlaceholder, string.Empty, LanguageManager.Instance.GetText("ufGenericBtnOK"), LanguageManager.Instance.GetText("ufGenericBtnCancel"));
		}

		public override void ShowPromptWithTwoFields(string pTitle, string pMsg, string pPlaceholder1, string pPlaceholder2, DoubleFieldPromptCallback pCallback)
		{
			_doublePromptCallback = pCallback;
			
			EtceteraAndroid.showAlertPromptWithTwoFields(pTitle, pMsg, pPlaceholder1, string.Empty, pPlaceholder2, string.Empty, LanguageManager.Instance.GetText("ufGenericBtnOK"), LanguageManager.Instance.GetText("ufGenericBtnCancel"));
		}

		public override void	ShowPasswordPrompt(string pTitle, string pMsg, string pPlaceholder, DoubleFieldPromptCallback pCallback)
		{
			_doublePromptCallback = pCallback;
			
			// Reuses the two-field dialog: the first field shows pPlaceholder and the second shows
			// the localized password hint; the result arrives through the double-field callback.
			EtceteraAndroid.showAlertPromptWithTwoFields(pTitle, pMsg, pPlaceholder, string.Empty, LanguageManager.Instance.GetText("ufGenericHintPassword"), string.Empty, LanguageManager.Instance.GetText("ufGenericBtnOK"), LanguageManager.Instance.GetText("ufGenericBtnCancel"));
		}

		public override void	ShowLoader(string pText)
		{
		}

		public override void	HideLoader()
		{
		}
	}
}
