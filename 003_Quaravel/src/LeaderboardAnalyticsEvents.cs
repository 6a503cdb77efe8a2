/*
 * Sends pgsGlobalLeaderboardRank when a submitted score matches the player's best all-time entry.
 * For each LeaderboardScoreSubmitted event, the handler finds the all-time entry with the smallest
 * rank number and looks up the submitted score for that entry's leaderboard. It reports the rank
 * only if that submitted score equals the entry's score. Clear removes the single dispatcher
 * subscription made in the constructor.
 */
using System;
using System.Collections.Generic;
using Quaravel.Marketing;

namespace Quaravel
{
    namespace Marketing
    {
        internal class LeaderboardAnalyticsEvents
        {
            private MarketingEventDispatcher _marketingEventDispatcher;
            private Analytics _analytics;

            public LeaderboardAnalyticsEvents(MarketingEventDispatcher pMarketingEventDispatcher, Analytics pAnalytics)
            {
                _marketingEventDispatcher = pMarketingEventDispatcher;
                _analytics = pAnalytics;

                //Listen for marketing events
                _marketingEventDispatcher.Subscribe(MarketingEventType.LeaderboardScoreSubmitted, OnMarketingEvent);
            }

            internal void Clear()
            {
                _marketingEventDispatcher.Unsubscribe(MarketingEventType.LeaderboardScoreSubmitted, OnMarketingEvent);
            }

            //MarketingEvent handler
            private void OnMarketingEvent(MarketingEventType pType, EventArgs pArgs)
            {
                switch (pType)
                {
                    case MarketingEventType.LeaderboardScoreSubmitted:
                        SendPGSGlobalLeaderboardRankEvent(pArgs as LeaderboardScoreSubmittedEventArgs);
                        break;
                }
            }

            private void SendPGSGlobalLeaderboardRankEvent(LeaderboardScoreSubmittedEventArgs pArgs)
            {
                List<LeaderboardEntry> ranks = pArgs.Ranks;

                //Collect LeaderboardEntry with lowest rank
                int currentBestRank = Int32.MaxValue;
                // Int32.MaxValue marks that no all-time entry has been found yet; any real rank is
                // smaller, so the first all-time entry replaces it.
                LeaderboardEntry currentBestRankLeaderboard = null;
                for (int i = 0; i < ranks.Count; i++)
                {
                    // Strict less-than keeps the first entry when two all-time entries share a
                    // rank. Example: all-time ranks 12 and 5 plus an entry of another view with
                    // rank 1 select rank 5.
                    if (ranks[i].View == LeaderboardViewType.Alltime && ranks[i].Rank < currentBestRank)
                    {
                        currentBestRank = ranks[i].Rank;
                        currentBestRankLeaderboard = ranks[i];
                    }
                }

                //Send PGS Global Rank event if we're on the global leaderboard
                if (currentBestRank != Int32.MaxValue)
                {
                    //find submitted score for 'leaderboardId'
                    ScoreBundle.Entry scoreEntry = new ScoreBundle.Entry();
                    // A score of -1 marks that no submission for the leaderboard was found; it can
                    // then match only an entry whose score is also -1.
                    scoreEntry.Score = -1;
                    for (int i = 0; i < pArgs.SubmittedBundle.Entries.Count; i++)
                    {
                        if (pArgs.SubmittedBundle.Entries[i].LeaderboardId == currentBestRankLeaderboard.LeaderboardId)
                        {
                            scoreEntry = pArgs.SubmittedBundle.Entries[i];
                            // The search stops at the first submitted entry for that leaderboard.
                            break;
                        }
                    }

                    //If the score submitted is equal to the top Global LeaderboardEntry we have, we should report it!
                    if (scoreEntry.Score == currentBestRankLeaderboard.Score)
                    {
                        // Example: the best all-time entry has rank 5 and score 900. Submitting
                        // 900 to that leaderboard sends pgsLeaderboardRank 5, while submitting 850
                        // sends nothing.
                        Dictionary<string, object> paramsDictionary = new Dictionary<string, object>();
                        paramsDictionary.Add("pgsLeaderboardRank", currentBestRank);

                        _analytics.SendGameEvent("pgsGlobalLeaderboardRank", paramsDictionary);
                    }
                }

            }
        }
    }
}
