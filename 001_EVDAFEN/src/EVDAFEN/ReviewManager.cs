/*
 * Declares a review-request service, created lazily as AndroidReviewManager, with a conditional
 * request, an immediate request and a Reset.
 */
namespace EVDAFEN
{
    /// <summary>
    /// Adapter class for singular interface above iOS and Android review implementations
    /// </summary>
    public abstract class ReviewManager
    {
        private static ReviewManager _instance = null;
        public static ReviewManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AndroidReviewManager();
                }
                return _instance;
            }

        }

        protected ReviewManager()
        {
            
        }

        /// <summary>
        /// The launch count and the hours between prompts go to the implementation, which decides
        /// whether to prompt.
        /// </summary>
        public abstract void AskForReview(int pLaunchCount, int pHoursBetweenPrompts, string pTitle, string pMessage);

        public abstract void AskForReviewNow(string pTitle, string pMessage);

        public abstract void Reset();
    }
}
