/*
 * Wraps Google Play Games sign-in in a singleton. Initialization configures and activates the Play
 * Games platform once, guarded by isInitialized, and runs from Awake or, failing that, lazily from
 * Authenticate. Authenticate records the sign-in outcome in isAuthenticated. After a half-second
 * delayed call, it logs account details and passes the result to the callback.
 */
using UnityEngine;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayPlatformHandler : ZalvovexUtils.Singleton<GooglePlayPlatformHandler>
{
    public bool isInitialized { get; private set; }
    public bool isAuthenticated { get; private set; }

    private void Awake()
    {
        Initialize();
    }

    void Initialize()
    {
        if (isInitialized) return;

        // The configuration requests the player's email, which the logging after sign-in reads
        // back from the local user.
        var config = new PlayGamesClientConfiguration.Builder()
                .RequestServerAuthCode(false)
                .RequestEmail()
                .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        isInitialized = true;
    }

	public void Authenticate(Action<bool> callback)
	{
        if (!isInitialized)
        {
            Initialize();
        }

		Social.localUser.Authenticate((success) =>
		{
            isAuthenticated = success;

            // The callback fires only after this half-second delay, so callers such as the
            // platform login wait at least that long before sending their backend request.
            this.DelayedCall(0.5f, () =>
            {
                Debug.Log("GooglePlayPlatformHandler.Authenticate: " + success);

                Debug.Log("Email - " + ((PlayGamesLocalUser)Social.localUser).Email);
                Debug.Log("GoogleId - " + Social.localUser.id);
                Debug.Log("UserName - " + Social.localUser.userName);
                Debug.Log("UserName - " + PlayGamesPlatform.Instance.GetUserDisplayName());

                if (callback != null)
			    {
				    callback(success);
			    }
			},true);
		});
	}
}
