/*
 * Keeps, per signed-in account, a list of contacts whose floor-leaderboard score has passed the
 * player's. LoadQuaravelFriendScores fetches the contacts board, recounts friends and runs
 * FriendBeatYourScore on each entry. That method compares each friend's current score with the one
 * saved on an earlier load and with the player's own. Two persistent stores, both named with the
 * local user's id appended, hold each friend's last saved score and how many loads in a row they
 * have been reported. Listeners learn of results through FriendCountRefreshed and then
 * FriendsScoresRefreshed, both raised from inside the leaderboard callback; FriendCount starts at
 * -1 and is first set there.
 */
using System;
using System.Collections.Generic;
using EVDAFEN;
using Quaravel;
using UnityEngine;

namespace EVDAFEN
{
    public class QuaravelFriendsManager
    {
        /// <summary>
        /// Store name prefix; the local user id is appended, so each account keeps its own saved
        /// friend scores, keyed by the friend's user id as a string.
        /// </summary>
        private const string PersistentFriendsScoresKey = "palFriendsScores";
        /// <summary>
        /// Same naming scheme as the scores store, holding how many loads in a row each friend has
        /// been reported as ahead.
        /// </summary>
        private const string PersistentFriendsNumTimesShownKey = "palFriendsNumTimesShown";
        private const int TimesToShowBeaten = 3;//we show your the friend who beat you that many times and then wait to inform you again
        /// <summary>
        /// Set on every load to the player's own leaderboard entry, or null when the results don't
        /// include it; FriendBeatYourScore reads its Score.
        /// </summary>
        private LeaderboardEntry _localPlayerScoreInfo;
        /// <summary>
        /// Raised after FriendsWhoBeatYourScore has been rebuilt, including when it ended up empty.
        /// </summary>
        public Action FriendsScoresRefreshed;
        /// <summary>
        /// Raised once FriendCount has been updated, before any friend comparison runs.
        /// </summary>
        public Action FriendCountRefreshed;

        #region singleton
        /// <summary>
        /// Private constructor
        /// </summary>
        private QuaravelFriendsManager()
        {

        }

        private static QuaravelFriendsManager _instance=null;

        /// <summary>
        /// Created on first access; the constructor is private, so this is the only way to get an
        /// instance.
        /// </summary>
        public static QuaravelFriendsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QuaravelFriendsManager();
                }
                return _instance;
            }
        }
        #endregion
        


        /// <summary>
        /// Do all the calculations and all
        /// </summary>
        public void LoadQuaravelFriendScores()
        {
            // With no signed-in user there is no id to find the player's entry or name the stores,
            // so nothing is fetched and the existing list and count stay as they were.
            if (QuaravelManager.Instance.UserInfo == null)
            {
                return;
            }
            QuaravelManager.Instance.GetScores(HighscoreCategory.FLOOR, LeaderboardViewType.Contacts).Wait(entries =>
                                                                               {

                                                                                   // Emptied first so entries from an earlier load
                                                                                   // never survive; if the player's own entry is
                                                                                   // missing, the list stays empty.
                                                                                   _friendsWhoBeatYourScore.Clear();
                                                                                   // The results include the player, so the count drops
                                                                                   // by one when that entry is found: 5 entries
                                                                                   // including the player gives FriendCount 4.
                                                                                   FriendCount = entries.Count;
                                                                                   _localPlayerScoreInfo =
                                                                                       entries.Find(
                                                                                           e =>
                                                                                               e.User.UserId ==
                                                                                               QuaravelManager.Instance.UserInfo.UserId); //get own score which is included in here, but we dont want to display highscore for udself
                                                                                   if (_localPlayerScoreInfo != null)
                                                                                   {
                                                                                       FriendCount--;
                                                                                   }
                                                                                   if (FriendCountRefreshed != null)
                                                                                   {
                                                                                       FriendCountRefreshed();
                                                                                   }
                                                                                   // The comparison needs the player's score, so
                                                                                   // without the player's own entry no friend is
                                                                                   // checked.
                                                                                   if (_localPlayerScoreInfo != null)
                                                                                   {
                                                                                       // The player's own entry is in this list too;
                                                                                       // FriendBeatYourScore returns false for it.
                                                                                       foreach (var entry in entries)
                                                                                       {
                                                                                           if (
                                                                                               FriendBeatYourScore(
                                                                                                   entry))
                                                                                           {
                                                                                               _friendsWhoBeatYourScore
                                                                                                   .Add(entry);
                                                                                           }
                                                                                       }
                                                                                   }

                                                                                   if (FriendsScoresRefreshed != null)
                                                                                   {
                                                                                       FriendsScoresRefreshed();
                                                                                   }
                                                                               });
        }

        
        private List<LeaderboardEntry> _friendsWhoBeatYourScore =
                    new List<LeaderboardEntry>();

        public List<LeaderboardEntry> FriendsWhoBeatYourScore
        {
            get
            {
                return _friendsWhoBeatYourScore;
            }
        }

        /// <summary>
        /// Decides whether to report one friend as ahead and, as a side effect, updates that
        /// friend's saved score and report counter, so calling it changes what the next call
        /// returns. Expects a signed-in user and _localPlayerScoreInfo already set by
        /// LoadQuaravelFriendScores.
        /// </summary>
        public bool FriendBeatYourScore(LeaderboardEntry pFriend)
        {
            var userInfo = QuaravelManager.Instance.UserInfo;

            if (userInfo.UserId == pFriend.User.UserId)
            {
                return false;
            }
            int localUserLatestScore = _localPlayerScoreInfo.Score;
            int lastLoggedIntIntoFriend = PersistentStore.GetInstance(PersistentFriendsScoresKey + userInfo.UserId).GetInt(pFriend.User.UserId.ToString());

            //CHECK IF LOCAL USER HAD ZERO POINTS - no need to log everything
            if (localUserLatestScore == 0)
            {
                // While the player has zero points nothing is reported; the friend's score is
                // refreshed only if a nonzero score was saved before.
                if (lastLoggedIntIntoFriend != 0)
                {
                    //record score
                    SaveOrUpdateFriendScore(pFriend);
                }

                return false;
            }

            // True when the score saved for the friend is above the player's current score; such a
            // friend skips the check below and just has their score re-saved.
            bool localUserBeatFriend = lastLoggedIntIntoFriend > localUserLatestScore;
            if (!localUserBeatFriend)
            {
                // Example: player 100, saved 80, friend now 150; the saved value is not above 100
                // and 150 is, so the friend is reported.
                if (pFriend.Score > localUserLatestScore)
                {
                    // Starting from a count of 0, a friend who passes the player is reported on
                    // three loads. On the third, the count resets and their score is saved. From
                    // then on the saved score is above the player's, so they are not reported
                    // again until a later load finds them back at or below the player's score.
                    if (ShownFriendBeatYouEnoughtTimes(pFriend))
                    {
                        SaveOrUpdateFriendScore(pFriend);//only store latest score if already seen
                    }
                    return true;//he did beat us now
                }
            }
            //record his score
            SaveOrUpdateFriendScore(pFriend);
            // Reached when the saved score was already above the player's or the friend is now at
            // or below the player; either way the current score was just saved for the next
            // comparison.
            return false;
        }

        /// <summary>
        /// Advances the per-friend report counter and returns true on the load that reaches
        /// TimesToShowBeaten, resetting the counter to 0 so a later pass starts over.
        /// </summary>
        private bool ShownFriendBeatYouEnoughtTimes(LeaderboardEntry pFriend)
        {
            var times =
                PersistentStore.GetInstance(PersistentFriendsNumTimesShownKey + QuaravelManager.Instance.UserInfo.UserId).GetInt(
                    pFriend.User.UserId.ToString());
            // With TimesToShowBeaten 3: stored 0 becomes 1 (false), 1 becomes 2 (false), and 2
            // gives 2+1 >= 3, so it resets to 0 (true).
            if (times + 1 >= TimesToShowBeaten)
            {
                //finished
                PersistentStore.GetInstance(PersistentFriendsNumTimesShownKey + QuaravelManager.Instance.UserInfo.UserId).
                    Set(
                        pFriend.User.UserId.ToString(),
                        0);
                return true;
            }
            else
            {
                //still more times to show - increment
                times++;
                PersistentStore.GetInstance(PersistentFriendsNumTimesShownKey + QuaravelManager.Instance.UserInfo.UserId).Set(
                    pFriend.User.UserId.ToString(),
                    times);
                return false;
            }
        }

        /// <summary>
        /// Overwrites the saved score with the friend's current one in the local user's store.
        /// </summary>
        private void SaveOrUpdateFriendScore(LeaderboardEntry pFriend)
        {

            PersistentStore.GetInstance(PersistentFriendsScoresKey + QuaravelManager.Instance.UserInfo.UserId).Set(
                pFriend.User.UserId.ToString(),
                pFriend.Score);
        }

        //How many friends this user has
        public int FriendCount = -1;
    }
}
