/*
 * Tracks two achievement sets, Jumpaholic and ClimbingKing, and records which ones the player owns
 * as booleans in the persistent store named "achievements", keyed by the achievement ID as a
 * string. Game code feeds values in through the Register methods. Each runs the matching threshold
 * check and then CheckTotalJumpaholicAchievement, which also runs the rank check and shows a
 * combined notice once all eight Jumpaholic achievements are owned. Awarding means saving the ID,
 * reporting it through QuaravelManager and showing it with AchievementScroller. Ownership is read
 * back from the store before every award, so each achievement fires at most once until
 * ClearProgress resets it.
 */
using EVDAFEN;
using Quaravel;
using UnityEngine;

public class IcyTowerAchievements
{
    
    #region private

    private static IcyTowerAchievements _instance;
    #endregion
    /// <summary>
    /// Kept in the same store as the IDs but under a non-numeric key, so ClearProgress leaves it
    /// set.
    /// </summary>
    private string _seenJumpaholicKey = "seenJumpaholic";

    #region Jumpaholic achievements definitions
    private static string _jumpIconPrefix = "achievement_jumpaholic_";
    private static string _jumpName = "achievement.jumpaholic.name";
    private static string _jumpDescPrefix = "achievement.jumpaholic.";
    /// <summary>
    /// Eight Jumpaholic achievements that differ only in the third constructor argument;
    /// getJumpaholicPercent counts exactly these eight. Each has its own check method except
    /// _rankC, which CheckRank handles.
    /// </summary>
    private static readonly Achievement _millionFloor = new Achievement(1, _jumpIconPrefix, 43, _jumpName, _jumpDescPrefix);
    private static readonly Achievement _combo25 = new Achievement(1, _jumpIconPrefix, 44, _jumpName, _jumpDescPrefix);
    private static readonly Achievement _dailyRewards5 = new Achievement(1, _jumpIconPrefix, 45, _jumpName, _jumpDescPrefix);
    private static readonly Achievement _score5000 = new Achievement(1, _jumpIconPrefix, 46, _jumpName, _jumpDescPrefix);
    private static readonly Achievement _scoreTotal100000 = new Achievement(1, _jumpIconPrefix, 47, _jumpName, _jumpDescPrefix);
    private static readonly Achievement _rankC = new Achievement(1, _jumpIconPrefix, 48, _jumpName, _jumpDescPrefix);
    private static readonly Achievement _friends5 = new Achievement(1, _jumpIconPrefix, 49, _jumpName, _jumpDescPrefix);
    private static readonly Achievement _extra10Tokens = new Achievement(1, _jumpIconPrefix, 50, _jumpName, _jumpDescPrefix);
    #endregion

    #region ClimbingKing achievements definitions
    private static string _ckIconPrefix = "achievement_climbingking_";
    private static string _ckNameID = "achievement.climbingking.name";
    private static string _ckDescrPrefix = "achievement.climbingking.";
    /// <summary>
    /// Twenty entries whose second argument rises by 25 from 25 to 500.
    /// CheckClimbingKingAchievement tests every entry on each call, so one call can award several
    /// at once and their order doesn't gate awarding.
    /// </summary>
    private static readonly FloorAchievement[] FloorAchievements = {
             new FloorAchievement(22, 25, 1, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(23, 50, 1, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(24, 75, 1, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(25, 100, 1, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(26, 125, 1, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(27, 150, 1, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(28, 175, 1, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(29, 200, 2, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(30, 225, 2, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(31, 250, 2, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(32, 275, 2, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(33, 300, 2, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(34, 325, 2, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(35, 350, 2, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(36, 375, 3, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(37, 400, 3, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(38, 425, 3, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(39, 450, 3, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(40, 475, 3, _ckIconPrefix, _ckNameID, _ckDescrPrefix),
             new FloorAchievement(41, 500, 3, _ckIconPrefix, _ckNameID, _ckDescrPrefix)};

    #endregion

    /// <summary>
    /// Looked up by name on every access rather than cached in a field.
    /// </summary>
    private static PersistentStore AchievementsStore
    {
        get
        {
            return PersistentStore.GetInstance("achievements");
        }
    }

    /// <summary>
    /// True once StoreAchievementID has saved the ID; this is also the only guard against awarding
    /// the same achievement twice.
    /// </summary>
    private static bool HaveAchievementID(int pID)
    {
        return AchievementsStore.GetBool(pID.ToString());
    }

    /// <summary>
    /// Only records ownership; callers report to QuaravelManager and show the scroller themselves.
    /// </summary>
    private void StoreAchievementID(int pID)
    {
        Debug.Log("Storing achievement ID " + pID);
        AchievementsStore.Set(pID.ToString(), true);
    }

    /// <summary>
    /// Set by CheckTotalJumpaholicAchievement after the combined notice, so that notice shows once
    /// per store.
    /// </summary>
    public bool HasSeenJumpaholic
    {
        get { return AchievementsStore.GetBool(_seenJumpaholicKey); }
        set { AchievementsStore.Set(_seenJumpaholicKey, value); }
    }

    /// <summary>
    /// Created on first access.
    /// </summary>
    public static IcyTowerAchievements Instance
    {
        get
        {
            if (_instance == null)
            {
                // Create if needed
                _instance = new IcyTowerAchievements();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Not the most elegant way to do it ... but oh well clear achieve with a loop
    /// </summary>
    public void ClearProgress()
    {
        // Writes false for keys 0 to 99, so any achievement ID in that range can be earned and
        // shown again; the seen flag for the combined notice is not reset.
        for (int i = 0; i < 100; i++)
        {
            AchievementsStore.Set(i.ToString(), false);
        }
    }

    /// <summary>
    /// Each Register method runs its own check and then the combined check, so the rank achievement
    /// is also re-checked after every registered event.
    /// </summary>
    public void RegisterCombo(int pNrFloors)
    {
        CheckJumpaholicComboAchievements(pNrFloors);
        CheckTotalJumpaholicAchievement();
    }

    ///called every time player jumps a floor
    public void RegisterFloor(int pFloor)
    {
        CheckClimbingKingAchievement(pFloor);
        CheckJumpaholicMillionFloors(pFloor);
        CheckTotalJumpaholicAchievement();
    }

    ///called every time score is updated or game over
    public void RegisterScore(int pScore)
    {
        CheckJumpaholicScore(pScore); ;
        CheckTotalJumpaholicAchievement();
    }

    ///called every time daily rewards have been collected or game over
    public void RegisterDailyReward(int pRewards)
    {
        CheckJumpaholicDailyRewards(pRewards);
        CheckTotalJumpaholicAchievement();
    }

    ///called every time friends get loaded
    public void RegisterFriends(int pFriends)
    {
        CheckJumpaholicFriends(pFriends);
        CheckTotalJumpaholicAchievement();
    }

    ///called when life tokens is used
    public void RegisterUsedLifeToken(int pTokens)
    {
        CheckJumpaholicUsedLifeToken(pTokens);
        CheckTotalJumpaholicAchievement();
    }

    private void CheckRank()
    {
        // Awards _rankC once the active profile's Rank reaches 4 or more; no Register method calls
        // this directly, only CheckTotalJumpaholicAchievement does.
        int threshold = 4;
        if (PlayerProfileRegistry.Instance.ActiveProfile.Rank >= threshold && !HaveAchievementID(_rankC.ID))
        {
            StoreAchievementID(_rankC.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_rankC.ID);
            // The ID is stored before the percent is read, so the shown percent already includes
            // this award: as the first Jumpaholic owned, it shows 12.
            AchievementScroller.Show(_rankC, getJumpaholicPercent());
        }
    }

    private void CheckJumpaholicScore(int pScore)
    {
        // Single-run check: a score of 5000 or more in one call.
        if (pScore >= 5000 && !HaveAchievementID(_score5000.ID))
        {
            StoreAchievementID(_score5000.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_score5000.ID);
            AchievementScroller.Show(_score5000, getJumpaholicPercent());
        }

        int accumulatedScore = 0;
        // If the stored total fails its consistency check, the event is logged, the total is reset
        // to 0, and the check proceeds as if nothing had accumulated.
        if (PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedScore.IsConsistent)
        {
            accumulatedScore = PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedScore.Value;
        }
        else
        {
            ItcMetrics.LogHack("Accumulated score");
            PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedScore = 0;
        }
        // Example: a saved total of 98000 plus 2500 from this call gives 100500, which earns the
        // award.
        int storedScore = accumulatedScore + pScore; // We have to manually calculate as we're checking before the PlayerStats has been done
        if (storedScore >= 100000 && !HaveAchievementID(_scoreTotal100000.ID))
        {
            StoreAchievementID(_scoreTotal100000.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_scoreTotal100000.ID);
            AchievementScroller.Show(_scoreTotal100000, getJumpaholicPercent());
        }
    }

    private void CheckJumpaholicComboAchievements(int pNrFloors)
    {
        // A combo of 25 or more floors in one call.
        if (pNrFloors >= 25 && !HaveAchievementID(_combo25.ID))
        {
            StoreAchievementID(_combo25.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_combo25.ID);
            AchievementScroller.Show(_combo25, getJumpaholicPercent());
        }
    }

    private void CheckJumpaholicMillionFloors(int pFloorNumber)
    {
        int accumulatedFloors = 0;
        // Same consistency handling as the accumulated score: an inconsistent total is logged,
        // reset to 0 and treated as 0.
        if (PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedFloors.IsConsistent)
        {
            accumulatedFloors = PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedFloors.Value;
        }
        else
        {
            ItcMetrics.LogHack("Accumulated floors");
            PlayerProfileRegistry.Instance.ActiveProfile.Stats.AccumulatedFloors = 0;
        }
        // Example: 999990 saved floors plus floor 10 gives 1000000, enough for the award.
        int storedfloor = accumulatedFloors + pFloorNumber;//We have to manually calculate as we're checking before the PlayerStats has been done
        if (storedfloor >= 1000000 && !HaveAchievementID(_millionFloor.ID))
        {
            StoreAchievementID(_millionFloor.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_millionFloor.ID);
            AchievementScroller.Show(_millionFloor, getJumpaholicPercent());
        }
    }

    private void CheckJumpaholicDailyRewards(int pRewards)
    {
        // Five or more collected rewards, as counted by the caller.
        if (pRewards >= 5 && !HaveAchievementID(_dailyRewards5.ID))
        {
            StoreAchievementID(_dailyRewards5.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_dailyRewards5.ID);
            AchievementScroller.Show(_dailyRewards5, getJumpaholicPercent());
        }
    }

    //called every time friends get loaded
    private void CheckJumpaholicFriends(int pFriends)
    {
        // Four or more friends earn it.
        if (pFriends >= 4 && !HaveAchievementID(_friends5.ID))
        {
            StoreAchievementID(_friends5.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_friends5.ID);
            AchievementScroller.Show(_friends5, getJumpaholicPercent());
        }
    }

    private void CheckJumpaholicUsedLifeToken(int pTokens)
    {
        // Ten or more tokens, as passed by the caller.
        if (pTokens >= 10 && !HaveAchievementID(_extra10Tokens.ID))
        {
            StoreAchievementID(_extra10Tokens.ID);
            // Award the player
            QuaravelManager.Instance.AwardAchievementID(_extra10Tokens.ID);
            AchievementScroller.Show(_extra10Tokens, getJumpaholicPercent());
        }
    }

    /// <summary>
    /// Runs CheckRank first so a rank award made here counts toward the percent read next. The
    /// combined notice uses the million-floor icon with the jumpaholic name and description keys,
    /// and shows only while HasSeenJumpaholic is false.
    /// </summary>
    public void CheckTotalJumpaholicAchievement()
    {

        CheckRank();
        if (getJumpaholicPercent() == 100 && !HasSeenJumpaholic)
        {
           AchievementScroller.Show(_millionFloor.IconName, "achievement.jumpaholic.description", "achievement.jumpaholic.name", getJumpaholicPercent());
            HasSeenJumpaholic = true;
        }
    }

    /// <summary>
    /// Counts how many of the eight Jumpaholic IDs are owned and scales to 0-100; the decimal
    /// division keeps the fraction until the final cast truncates it.
    /// </summary>
    private static int getJumpaholicPercent()
    {
        int percent = 0;
        if (HaveAchievementID(_millionFloor.ID))
        {
            percent++;
        }
        if (HaveAchievementID(_combo25.ID))
        {
            percent++;
        }
        if (HaveAchievementID(_dailyRewards5.ID))
        {
            percent++;
        }
        if (HaveAchievementID(_score5000.ID))
        {
            percent++;
        }
        if (HaveAchievementID(_scoreTotal100000.ID))
        {
            percent++;
        }

        if (HaveAchievementID(_rankC.ID))
        {
            percent++;
        }
        if (HaveAchievementID(_friends5.ID))
        {
            percent++;
        }
        if (HaveAchievementID(_extra10Tokens.ID))
        {
            percent++;
        }
        // Example: 3 owned gives 100 * 0.375 = 37.5, truncated to 37; all 8 give exactly 100, the
        // only value that triggers the combined notice.
        return (int)(100*((decimal)percent/8));
    }

    /// <summary>
    /// Debug output only; changes no state.
    /// </summary>
    public void PrintJumpaholicAchievements()
    {
        Debug.Log("_millionFloor : " + HaveAchievementID(_millionFloor.ID));
        Debug.Log("_combo25 : " + HaveAchievementID(_combo25.ID));
        Debug.Log("_dailyRewards5 : " + HaveAchievementID(_dailyRewards5.ID));
        Debug.Log("_score5000 : " + HaveAchievementID(_score5000.ID));
        Debug.Log("_scoreTotal100000 : " + HaveAchievementID(_scoreTotal100000.ID));
        Debug.Log("_rankC : " + HaveAchievementID(_rankC.ID));
        Debug.Log("_friends5 : " + HaveAchievementID(_friends5.ID));
        Debug.Log("_extra10Tokens : " + HaveAchievementID(_extra10Tokens.ID));
    }

    /// <summary>
    /// ClimbingKing achievements are not counted in the Jumpaholic percent and don't trigger the
    /// combined notice.
    /// </summary>
    private void CheckClimbingKingAchievement(int pFloor)
    {

        for (int i = 0; i < FloorAchievements.Length; i++)
        {
            if (pFloor >= FloorAchievements[i].FloorRequired && !HaveAchievementID(FloorAchievements[i].ID))
            {
                StoreAchievementID(FloorAchievements[i].ID);
				// Passes -1 where the Jumpaholic awards pass the percent; here the scroller is
				// shown before the award is reported, the reverse of the Jumpaholic checks.
				AchievementScroller.Show((Achievement)FloorAchievements[i], -1);
                QuaravelManager.Instance.AwardAchievementID(FloorAchievements[i].ID);
            }
        }
    }
}
