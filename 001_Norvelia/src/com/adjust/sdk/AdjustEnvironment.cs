/*
 * Selects between the sandbox and production environments for the Adjust SDK.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
