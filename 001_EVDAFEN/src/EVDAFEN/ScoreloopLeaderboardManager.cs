/*
 * Backs the leaderboard interface with Unity's Social API, with Scoreloop installed as the active
 * social platform. Initialize swaps in the Scoreloop client and reports the authentication result
 * through OnInitialized. SetupLeaderboard registers an ILeaderboard per ID and starts an
 * asynchronous score load. GetTopEntries later reads whatever scores that load has filled in, so
 * it returns fewer entries, or none, if the load has not finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Scoreloop.CoreSocial.API;

namespace EVDAFEN
{
    public class ScoreloopLeaderboardManager : LeaderboardManager
    {
        private Dictionary<string, ILeaderboard> _leaderboards = new Dictionary<string, ILeaderboard>();
        private static Action<bool> _callback;

        public override void Initialize()
        {
            Debug.Log("Creating Scoreloop");
            Social.Active = ScoreloopSocialClient.Create();
            Debug.Log("Authenticating local user");
            Social.localUser.Authenticate((bool pOk) =>
            {
                Debug.Log("Authenticated with ScoreLoop: " + pOk);
                OnInitialized(pOk);
            });
        }

        public override void SetupLeaderboard(string pId, LeaderboardOptions pOptions)
        {
            ILeaderboard lb = Social.CreateLeaderboard();
            lb.id = pId;
            // Dictionary.Add throws ArgumentException if the same ID is set up twice.
            _leaderboards.Add(lb.id, lb);
            Debug.Log("Created leaderboard with ID " + lb.id);

            // Success is estimated to not remain false / it doesn't make sense to show an error
            // when there are no highscores. Ignored.
            lb.LoadScores((bool pScores) =>
            {
                Debug.Log("SCORELOOP SCORES FOR " + lb.id);
                foreach(IScore score in lb.scores)
                {
                    Debug.Log("  " + score.userID + ": " + score.formattedValue);
                }
            });
        }

        public override void ShowExternalDialog()
        {
            Social.ShowLeaderboardUI();
        }
        
        /// <summary>
        /// The ID is not used, so this opens the same general leaderboard UI as the overload
        /// without it.
        /// </summary>
        public override void ShowExternalDialog(string pLeaderboardId)
        {
            Social.ShowLeaderboardUI();
        }

        /// <summary>
        /// pName is not sent. Only the score and the leaderboard ID reach Social.ReportScore, and
        /// the result is only logged.
        /// </summary>
        public override void SubmitScore(string pLeaderboardId, string pName, int pScore)
        {
            Debug.Log("Reporting score to scoreloop: " + pScore);
            Social.ReportScore(pScore, pLeaderboardId, (bool pResult) =>
            {
                Debug.Log("Scoreloop result: " + pResult);
            });
        }

        public override IEnumerable<LeaderboardEntry> GetTopEntries(string pLeaderboardId)
        {
            List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

            ILeaderboard lb;
            // An ID never passed to SetupLeaderboard yields an empty list rather than null.
            if(_leaderboards.TryGetValue(pLeaderboardId, out lb))
            {
                foreach(IScore score in lb.scores)
                {
                    // score.value is a long, so values outside the int range wrap when cast.
                    entries.Add(new LeaderboardEntry
                    {
                        Name = score.userID,
                        Score = (int) score.value
                    });
                }
            }

            return entries;
        }

        public override bool CanFetchScores
        {
            get { return true; }
        }
        public override bool CanShowExternalDialog
        {
            get { return true; }
        }
    }
}
