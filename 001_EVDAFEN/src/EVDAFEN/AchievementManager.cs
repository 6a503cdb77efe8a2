/*
 * Holds the process-wide achievement manager: Instance creates a DummyAchievementManager on first
 * access and returns that object afterwards, and the protected constructor limits creation to
 * subclasses.
 */
using UnityEngine;


namespace EVDAFEN {
    public abstract class AchievementManager {
        // Singleton part

        private static AchievementManager _instance = null;

        public static AchievementManager Instance {
            get {
                if( _instance == null ) {
                    _instance = new DummyAchievementManager();
                }

                return _instance;
            }
        }

        protected AchievementManager() {
        }
    }
}
