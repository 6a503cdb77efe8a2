/*
 * Declares a popup service: message boxes with one or two buttons, text prompts with one or two
 * fields, a password prompt and a loading indicator. Answers come back through the callback
 * delegates declared here rather than as return values. Instance creates an AndroidPopupManager on
 * first read and returns it from then on.
 */
namespace EVDAFEN
{
    /// <summary>
    /// Adapter class for singular interface above iOS and Android popup implementations
    /// </summary>
    public abstract class PopupManager
    {
        private static PopupManager _instance = null;
        public static PopupManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AndroidPopupManager();
                }
                return _instance;
            }

        }

        protected PopupManager()
        { }

        /// <summary>
        /// Receives an int identifying the pressed button; the implementation sets the numbering.
        /// </summary>
        public delegate void MessageCallback(int pButton);

        public abstract void ShowMessageWithButton(string pTitle, string pMsg, string pBtn, MessageCallback pOnResponse);

        public abstract void ShowMessageWithButtons(string pTitle, string pMsg, string pBtn1, string pBtn2, MessageCallback pOnResponse);

        public delegate void SingleFieldPromptCallback(bool pConfirmed, string pText);

        public abstract void ShowPrompt(string pTitle, string pMsg, string pPlaceholder, SingleFieldPromptCallback pCallback);

        public delegate void DoubleFieldPromptCallback(bool pConfirmed, string pText, string pText2);

        public abstract void ShowPromptWithTwoFields(string pTitle, string pMsg, string pPlaceholder1, string pPlaceholder2, DoubleFieldPromptCallback pCallback);


        /// <summary>
        /// The password prompt reuses the two-field callback, so it reports two strings.
        /// </summary>
        public abstract void ShowPasswordPrompt(string pTitle, string pMsg, string pPlaceholder, DoubleFieldPromptCallback pCallback);

        public abstract void ShowLoader(string pText);

        public abstract void HideLoader();
    }
}
