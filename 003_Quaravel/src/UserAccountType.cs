namespace Quaravel
{
    /// <summary>
    /// Indicates the user account type.
    /// </summary>
    public enum UserAccountType
    {
        /// <summary>
        /// The user has unverified user.
        /// </summary>
        Unverified = 0,
        /// <summary>
        /// The user has a verified account.
        /// </summary>
        Verified = 1
    }
}
