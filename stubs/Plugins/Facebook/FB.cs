// Replacement for the Facebook SDK (stubs/Plugins): initialises at once and reports no signed-in user; a login
// answers cancelled and a Graph call answers an error. Nothing is sent anywhere.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Always false: there is no Facebook session here.
        /// </summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Answers as if the user closed the login dialog: no error, no session.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
            {
                callback(new FacebookResult(null, "{\"cancelled\":true}"));
            }
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
        {
            if (callback != null)
            {
                callback(new FacebookResult("Not logged in to Facebook.", "{\"error\":\"Not logged in to Facebook.\"}"));
            }
        }
    }

    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    internal sealed class FacebookResult : ILoginResult, IGraphResult
    {
        public FacebookResult(string error, string rawResult)
        {
            Error = error;
            RawResult = rawResult;
        }

        public string Error { get; private set; }

        public string RawResult { get; private set; }
    }

    public class AccessToken
    {
        /// <summary>
        /// Null: no user is signed in.
        /// </summary>
        public static AccessToken CurrentAccessToken
        {
            get { return null; }
        }

        public string UserId { get; }

        public string TokenString { get; }

        public System.DateTime ExpirationTime { get; }
    }
}
