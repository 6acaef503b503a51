/*
 * Signs a player in to the GameSparks backend, choosing a route from an authentication mode.
 * Device mode sends a device authentication request carrying a stored device id and a guest name
 * built from that id. Platform mode first authenticates with Google Play Games and then sends the
 * server auth code in a Google Play connect request. If the platform step fails, it falls back to
 * device login with the same callbacks. Both routes pass the backend user id to the success
 * callback, or a fixed error string to the failure callback.
 */
using UnityEngine;
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class BackendLoginManager : ILoginManager
{
	public enum AuthenticationMode
	{
		Device,
        Facebook,
        Platform,
	}

	public OnLoginFinishedHandler OnLoginFinished { get; set; }
    public OnFetchSuccessEvent FetchSuccessEvent { get; set; }

    public bool IsFetching { get; private set; }
    public bool IsInError  { get; private set; }

    public void Init()
    {
    }

    public void FetchOnlineData()
    {
    }

    /// <summary>
    /// Only Device and Platform are dispatched, so Facebook mode reaches the else branch. It logs
    /// an error and hands the not-implemented message to the failure callback.
    /// </summary>
    public void Login(AuthenticationMode authenticationMode, Action<string> success = null, Action<string> failure = null)
    {
		if(authenticationMode == AuthenticationMode.Device)
		{
			LoginWithDeviceId(success, failure);
		}
		else if(authenticationMode == AuthenticationMode.Platform)
		{
			LoginWithPlatform(success, failure);
		}
		else
		{
			Debug.LogError("Login Error - " + authenticationMode + " mode not implemented!");

			if(failure != null)
			{
				failure("Login Error - " + authenticationMode + " mode not implemented!");
			}
		}
    }

    void LoginWithFacebook(Action<string> success = null, Action<string> failure = null)
    {
    }

    void LoginWithDeviceId(Action<string> success = null, Action<string> failure = null)
    {
        var request = new DeviceAuthenticationRequest()
													.SetDisplayName(GetDisplayName());

        // The device id is written straight into the request's JSON data. GetDisplayName reads the
        // same id, so the guest name and the id sent both come from one device value.
        request.JSONData["deviceId"] = SemiPersistentDeviceId.DeviceId;

		BackendRequestManager.SendRequest<DeviceAuthenticationRequest, AuthenticationResponse>
			(request,
			(response) => 
			{
				if(success != null)
				{
					success(response.UserId);
				}
			},
			(response) => 
			{
				if(failure != null)
				{
					failure("GS-Login error!");
				}
			});
    }

	void LoginWithPlatform(Action<string> success = null, Action<string> failure = null)
	{
        GooglePlayPlatformHandler.Instance.Authenticate((authSuccess) =>
        {
            if (authSuccess)
            {
                var request = new GooglePlayConnectRequest();
                // The Play Games server auth code is passed as the code. The display name comes
                // from the same Play Games instance, so the backend account takes the Google Play
                // name instead of a guest name.
                request.SetRedirectUri("http://www.gamesparks.com/oauth2callback");
				request.SetCode(GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode());

                request.SetDisplayName(GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName());
                request.SetGooglePlusScope(false);
                request.SetProfileScope(true);

                BackendRequestManager.SendRequest<GooglePlayConnectRequest, AuthenticationResponse>
                    (request,
                    (AuthenticationResponse response) =>
                    {
                        if (success != null)
                        {
                            success(response.UserId);
                        }
                    },
                    (AuthenticationResponse response) =>
                    {
                        if (failure != null)
                        {
                            failure("GS-GOOGLE-Login error!");
                        }
                    });
            }
            else
            {
                Debug.LogError("Platform login failed!");

                // On a failed platform sign-in, the original success and failure callbacks go to
                // device login, so the caller is still answered, by the device route.
                LoginWithDeviceId(success, failure);
            }
        });
	}

    string GetDisplayName()
    {
        // Example: a hash of -123456 gives abs 123456, and 123456 % 10000 is 3456, so the name is
        // "Guest_3456". The suffix lies in 0..9999 with no padding, so different devices can share
        // a name.
        return "Guest_" + Mathf.Abs(SemiPersistentDeviceId.DeviceId.GetHashCode()) % 10000;
    }
}
