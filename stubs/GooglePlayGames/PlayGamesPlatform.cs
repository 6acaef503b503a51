// Stand-in for Google Play Games' PlayGamesPlatform and PlayGamesLocalUser: signs in one local player.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        // Test-only: sign-in reports failure while set.
        public static bool SignInFails;

        static PlayGamesPlatform instance;
        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        public ILocalUser localUser => user;

        /// <summary>
        /// The configuration is ignored, and any signed-in player is dropped along with the old
        /// instance.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Derived from the player id; no code comes from Google's servers.
        /// </summary>
        public string GetServerAuthCode()
        {
            return "gpg-auth:" + user.id;
        }

        public string GetUserDisplayName()
        {
            return user.userName;
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; } = string.Empty;
        public string userName { get; private set; } = string.Empty;
        public string Email { get; private set; } = string.Empty;

        public void Authenticate(Action<bool> callback)
        {
            bool success = !PlayGamesPlatform.SignInFails;
            Debug.Log("Play Games: sign-in " + (success ? "succeeded" : "failed"));
            if (success)
            {
                id = "g10000000001";
                userName = "Local Player";
                Email = "local.player@example.com";
            }
            ServiceDriver.Later(() => callback(success));
        }
    }
}
