/*
 * Empty concrete subclass that AchievementManager.Instance creates as its fallback.
 */
namespace EVDAFEN {
    public class DummyAchievementManager : AchievementManager {
    }

}
