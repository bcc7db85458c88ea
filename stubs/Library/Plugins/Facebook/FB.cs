// Stand-in for the Facebook SDK sign-in: signs in the user id from a setting (env FB_USER_ID) instead of Facebook.
using System;

namespace Facebook.Unity
{
    public static class FB
    {
        // The id PromptForLogin signs in; null or empty means the user cancels. Reset reads env FB_USER_ID.
        public static string TestUserId = Environment.GetEnvironmentVariable("FB_USER_ID");

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init()
        {
            IsInitialized = true;
        }

        internal static void ResetState()
        {
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            TestUserId = Environment.GetEnvironmentVariable("FB_USER_ID");
        }
    }

    public sealed class AccessToken
    {
        internal AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; }
    }

    public static class FBLogin
    {
        // Answers at once: true with the test user signed in, false when not initialized or no user is set.
        public static void PromptForLogin(Action<bool> callback)
        {
            bool success = FB.IsInitialized && !string.IsNullOrEmpty(FB.TestUserId);
            if (success)
            {
                AccessToken.CurrentAccessToken = new AccessToken(FB.TestUserId);
            }
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
