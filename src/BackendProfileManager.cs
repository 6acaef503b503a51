/*
 * Keeps the player's profile in sync with the backend. Init fetches account details, and the
 * response creates or updates playerProfile with the display name, two currency balances and any
 * custom script data. StoreProfile replaces the local profile and, only while logged in, pushes
 * its save data to the backend as a log event. Purchase responses passed to OnGSRequestSuccess
 * reload custom data into an existing profile and save it locally.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;

public class BackendProfileManager : AbstractBackendManager, IProfileManager
{
    public PlayerProfileData playerProfile { get; private set; }

	public override void Init()
	{
        FetchOnlineData();
	}

    public override void FetchOnlineData()
    {
        // IsFetching is cleared when the account details response arrives or the request fails.
        IsFetching = true;

        AccountDetailsRequest request = new AccountDetailsRequest();
        BackendRequestManager.SendRequest<AccountDetailsRequest, AccountDetailsResponse>
			(request,
			 (AccountDetailsResponse response) =>
			 {
				OnGSRequestSuccess(response);
			 },
			 response => IsFetching = false);
    }

    public void SaveProfile(Dictionary<string, object> profileData, Action success = null, Action<string> failure = null)
    {
        if (ZalvovexUtils.Singleton<BackendManager>.Instance.IsLoggedIn)
        {
            var gsData = new GSRequestData(profileData);

			var request = new LogEventRequest()
							.SetEventKey(Constants.UPDATE_PLAYER_PRIVATE_DATA_EVENT_KEY)
							.SetEventAttribute(Constants.UPDATE_PLAYER_PRIVATE_DATA_EVENT_ATTR_KEY, gsData);

			// No callbacks are passed, so the success and failure arguments of SaveProfile are
			// never invoked and the outcome of the save is not reported.
			BackendRequestManager.SendRequest<LogEventRequest, LogEventResponse>(request);
        }
    }

    public void StoreProfile(PlayerProfileData playerProfile)
    {
        this.playerProfile = playerProfile;

        if (ZalvovexUtils.Singleton<BackendManager>.Instance.IsLoggedIn)
        {
            SaveProfile(this.playerProfile.GetProfileSaveData());
        }
    }

    public override void OnGSRequestSuccess<T>(T response)
    {
        if (response is AccountDetailsResponse)
		{
            IsFetching = false;

            ParseProfileData(response as AccountDetailsResponse);
		}
        else if (response is BuyVirtualGoodResponse)
        {
            // A purchase response that arrives before any account details have been parsed is
            // ignored, since there is no profile to update yet.
            if (playerProfile != null)
            {
                playerProfile.LoadPlayerCustomDataFromBackend(response.ScriptData.BaseData);

                SaveManager.SaveProfile(playerProfile, false);
            }
        }
    }

    private void ParseProfileData(AccountDetailsResponse data)
    {
        if (playerProfile == null)
        {
            // A profile is created only on the first account details response. Later fetches
            // update the same instance, so references held elsewhere keep seeing current values.
            playerProfile = new PlayerProfileData();
        }

        playerProfile.LoadPlayerBaseDataFromBackend(
			data.DisplayName,
			data.Currency1 != null ? data.Currency1.Value : 0,
			data.Currency2 != null ? data.Currency2.Value : 0);

        if (data.ScriptData != null)
        {
            playerProfile.LoadPlayerCustomDataFromBackend(data.ScriptData.BaseData);
        }
	}
}
