/*
 * Reads 100-entry pages of a global leaderboard and submits scores through the GameSparks backend.
 * Each page response is split: ranks one to three go into fixed slots of firstThreeEntry, and the
 * rest replace leaderboardEntries. Per-player extra data from the response's script data supplies
 * display names and scores. The response may also carry the current player's entry, which
 * GetEntriesAroundMe uses to center a later page, and the total length, from which leagueCount is
 * derived. Init must run first, because it allocates the three-slot array that responses write
 * into.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using GameSparks.Api.Responses;

public class LeaderbaordManager : AbstractBackendManager, ILeaderboardManager
{
	private const string SEND_SCORE_EVENT_KEY = "SCORE_EVNT";
	private const string SEND_SCORE_EVENT_ATTRIBUTE = "SCORE";

	private const string LEADERBOARD_ID = "GlobalLeaderboard";

    public LeaderboardData[] firstThreeEntry { get; private set; }
    public int leagueCount { get; private set; }
    public List<LeaderboardData> leaderboardEntries { get; private set; }
    public LeaderboardData currentPlayerLeaderboardData { get; private set; }

    public override void Init()
    {
        leagueCount = 0;

        leaderboardEntries = new List<LeaderboardData>();

        firstThreeEntry = new LeaderboardData[3];
        for (int i = 0; i < firstThreeEntry.Length; i++)
        {
            firstThreeEntry[i] = null;
        }

        // leagueCount is zero here, so the first request reads offset 0, the top 100 entries.
        GetEntries(leagueCount * 100, 100);
    }

    public void GetEntries(int offset, int count = 100, Action<List<LeaderboardData>> successCallback = null, Action<string> failedCallback = null)
    {
        var request = new LeaderboardDataRequest()
						.SetEntryCount(count)
						.SetLeaderboardShortCode(LEADERBOARD_ID)
						.SetOffset(offset);

        BackendRequestManager.SendRequest<LeaderboardDataRequest, LeaderboardDataResponse>
			(request,
			(result) =>
			{
				OnGetLeaderboardDataFinished(result, successCallback);
			},
			(failedResult) =>
			{
				if (failedCallback != null)
				{
					failedCallback(failedResult.Errors.JSON);
				}
			});
    }

	public void GetEntriesAroundMe()
    {
        if (currentPlayerLeaderboardData != null && currentPlayerLeaderboardData.Rank.HasValue)
        {
            // Example: rank 120 gives offset 70, and a 100-entry page is read from there. Rank 30
            // gives -20, which is clamped to 0. Nothing is requested until a response has supplied
            // the player's rank.
            GetEntries((int)Mathf.Max(currentPlayerLeaderboardData.Rank.Value - 50, 0), 100);
        }
    }

    public void SendScore(int score, Action success = null, Action<string> failedCallback = null)
    {
		var request = new LogEventRequest()
						.SetEventKey(SEND_SCORE_EVENT_KEY)
						.SetEventAttribute(SEND_SCORE_EVENT_ATTRIBUTE, score);
		
		BackendRequestManager.SendRequest<LogEventRequest, LogEventResponse>(request, 
			(result) =>
			{
				if (success != null)
				{
					success();
				}
			},
			(result) =>
			{
				if (failedCallback != null)
				{
					failedCallback(result.Errors.JSON);
				}
			});		
    }

	void OnGetLeaderboardDataFinished(LeaderboardDataResponse result, Action<List<LeaderboardData>> successCallback = null)
	{
        if (leaderboardEntries == null)
        {
            leaderboardEntries = new List<LeaderboardData>();
        }
        else
        {
            leaderboardEntries.Clear();
        }

        GSData playerData = result.ScriptData.ContainsKey("PlayerDatas") ? result.ScriptData.GetGSData("PlayerDatas") : null;

        foreach (var data in result.Data)
        {
			// Extra data is looked up by user id. When it is missing, the entry's UserName and
			// Score stay null.
			GSData extraData = (playerData != null) && playerData.ContainsKey(data.UserId) ?
                            playerData.GetGSData(data.UserId) : null;

            if (data.Rank.HasValue)
            {
                if (data.Rank.Value <= 3)
                {
                    // Ranks 1 to 3 map to slots 0 to 2. These slots are not cleared between
                    // responses, so a top entry stays until another response carries that rank.
                    // Top entries are skipped from leaderboardEntries, so the list given to
                    // callbacks never holds them.
                    firstThreeEntry[data.Rank.Value - 1] = new LeaderboardData(data, extraData);
                    continue;
                }
            }

            leaderboardEntries.Add(new LeaderboardData(data, extraData));
        }


		if (result.ScriptData.ContainsKey("CurrentPlayerEntry"))
		{
			GSData currentPlayerEntry = result.ScriptData.GetGSData("CurrentPlayerEntry");

            // The current player's entry arrives as raw GSData and is wrapped in the SDK entry
            // type, so the same LeaderboardData constructor builds it.
            var data = new LeaderboardDataResponse._LeaderboardData(currentPlayerEntry);
			GSData extraData = (playerData != null) && playerData.ContainsKey(data.UserId) ?
							playerData.GetGSData(data.UserId) : null;

		    currentPlayerLeaderboardData = new LeaderboardData(data, extraData);
		}

        if (result.ScriptData.ContainsKey("LeaderboardLength"))
        {
			// Integer division: a length of 250 gives leagueCount 2, so the partial third page is
			// not counted.
			leagueCount = result.ScriptData.GetInt("LeaderboardLength").Value / 100;
        }

        if (successCallback != null)
        {
            // The callback receives the manager's own list instance, which the next response
            // clears and refills.
            successCallback(leaderboardEntries);
        }
	}
}

/// <summary>
/// Copies location, rank, user id, time and external ids from one leaderboard entry. UserName and
/// Score come only from the extra player data and stay null without it.
/// </summary>
public class LeaderboardData
{
    public string City { get; private set; }
    public string Country { get; private set; }
    public long? Rank { get; private set; }
    public string UserId { get; private set; }
    public string UserName { get; private set; }
    public string When { get; private set; }
    public GSData ExternalIds { get; private set; }
    public int? Score { get; private set; }

    public LeaderboardData(LeaderboardDataResponse._LeaderboardData data, GSData extraData)
    {
        City        = data.City;
        Country     = data.Country;
        Rank        = data.Rank;
        UserId      = data.UserId;
        When        = data.When;
        ExternalIds = data.ExternalIds;

        ProcessScriptData(extraData);
		ProcessProfileImage();
    }

    void ProcessScriptData(GSData scriptData)
    {
        if (scriptData != null)
        {
			if(scriptData.ContainsKey("playerDisplayName"))
			{
				UserName = scriptData.GetString("playerDisplayName");
			}

			if(scriptData.ContainsKey("score"))
			{
				Score = scriptData.GetInt("score");
			}
        }
    }

    void ProcessProfileImage()
    {
		
    }
}
