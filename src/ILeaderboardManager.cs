/*
 * An online service exposing a league count, loaded entries, the current player's entry and a
 * firstThreeEntry array, along with fetch and score-sending calls. GetEntries reads from an
 * offset, 100 entries by default, with optional callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ILeaderboardManager : IOnlineService
{
    int leagueCount { get; }

    List<LeaderboardData> leaderboardEntries { get; }

    LeaderboardData currentPlayerLeaderboardData { get; }

    LeaderboardData[] firstThreeEntry { get; }

    void GetEntriesAroundMe();

    void GetEntries(int offset, int count = 100, Action<List<LeaderboardData>> successCallback = null, Action<string> failedCallback = null);

    void SendScore(int score, Action success = null, Action<string> failedCallback = null);
}
