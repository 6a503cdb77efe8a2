/*
 * Lists the marketing event kinds. Values are numbered from zero in declaration order, so
 * inserting a member shifts every later value.
 */
namespace Quaravel.Marketing
{
    /// <summary>
    /// Enumerated set of Marketing Event types.
    /// </summary>
    internal enum MarketingEventType
    {
        AuthorizationSuccess,
        AuthorizationFailure,
        AuthorizationCancelled,

        AchievementAwarded,

        LeaderboardScoreSubmitted,

        AppleIAPSucceeded,
        GoogleIAPSucceeded,

		PaymentHacked,

		SimpleSignupUpgradeAttempt,

		AccessTokenExpired
    }
}
