namespace TorlaNex.Social.Models
{
    /// <summary>
    /// Where an account's identity comes from; TorlaNex is the game's own email login.
    /// </summary>
    public enum SocialNetworkProviders
    {
        TorlaNex = 0,
        Facebook = 1,
        Steam = 2,
    }
}
