// Replacement for Steamworks.NET (stubs/Plugins): Steam is never running here, so SteamAPI.Init answers false,
// no callback ever fires and the user queries throw, as Steamworks.NET's do while the API is not initialized.
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static explicit operator AppId_t(uint value)
        {
            return new AppId_t(value);
        }
    }

    public struct CSteamID
    {
    }

    public enum EResult
    {
        k_EResultOK = 1
    }

    public static class SteamAPI
    {
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        /// <summary>
        /// Always false: Steam is not running.
        /// </summary>
        public static bool Init()
        {
            return false;
        }

        public static void Shutdown()
        {
        }

        public static void RunCallbacks()
        {
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
        }
    }

    public static class SteamUser
    {
        /// <summary>
        /// Nobody is signed in: with Steam not running the API was never initialized.
        /// </summary>
        public static CSteamID GetSteamID()
        {
            throw new System.InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            throw new System.InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            return false;
        }
    }

    public struct MicroTxnAuthorizationResponse_t
    {
        public ulong m_ulOrderID;
        public byte m_bAuthorized;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    /// <summary>
    /// A registered Steam callback; with Steam not running it never fires.
    /// </summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate func;

        private Callback(DispatchDelegate func)
        {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }
}
