using UnityEngine;

namespace EVDAFEN
{
    public class DummyOfferWallManager : OfferWallManager
    {
        public override void Initialize(string pName, string pAppId)
        {

        }

        public override void ShowOfferWall(Vector2 pPointAtScreenPositionWhenIpad)
        {
            // Show the user an advertisement.
        }

        public override void ShowFeaturedOffer()
        {
            // Signals completion immediately so anything waiting on the featured offer carries on.
            OnShowedFeaturedOffer();
        }

        public override bool IsInitialized
        {
            get { return true; }
        }

        public override void PostAction(int pActionId)
        {
            // Log an action so the offer wall can verify if it was completed.
        }
    }
}
