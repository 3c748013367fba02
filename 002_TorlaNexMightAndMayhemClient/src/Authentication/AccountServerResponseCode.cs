namespace TorlaNex.Authentication.Client.Models
{
    /// <summary>
    /// Result codes of the account server's login, registration and session checks.
    /// </summary>
    public enum AccountServerResponseCode
    {
        Success = 0,
        FAILED,
        INVALID_SESSION_ID,
        NO_SESSION_EXISTS,
        InvalidLoginCredentials,
        InvalidEmailAddress,
        AccountNotRegistered,
        AccountNotFound,
        AccountBanned,
        AccountSuspended,
        AccountNotActivated,
        AccountLocked,
        InvalidResetCode,
        ExpiredResetCode,
        UsedResetCode,
        DuplicateRegisterAttempt,
        MissingKey,
        InvalidKey,
        ForceLogout,
        FacebookUserUnauthorized,
        BetaRestriction_InsufficientLevel,
        BetaRestriction_InsufficientGold,
        MissingDeviceID,
        ErrorAccountExists,
        ErrorSteamIDExists,
        ErrorFacebookIDExists,
        ErrorInvalidAccountInfo,
        ErrorInvalidArgument,
        /// <summary>
        /// The name or account is reserved.
        /// </summary>
        Developer1,
    }
}
