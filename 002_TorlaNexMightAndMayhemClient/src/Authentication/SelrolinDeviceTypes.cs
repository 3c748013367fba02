namespace TorlaNex.Authentication.Client.Models
{
    /// <summary>
    /// The platform a client build runs on.
    /// </summary>
    public enum SelrolinDeviceTypes
    {
        Unknown = 0,
        UnityStandalone = 1,
    }
}
