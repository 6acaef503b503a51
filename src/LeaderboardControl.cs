/*
 * Shows one page of leaderboard rows at a time, together with the top three entries and the
 * player's own entry, with next, previous and jump-to-my-rank navigation. A page is called a
 * league here and holds 100 entries starting at currentLeague × 100. Each request disables the
 * three navigation buttons. OnLeaderboardSuccess then rebuilds the rows, refreshes the top three
 * and the own entry, and re-enables the buttons from the new state.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class LeaderboardControl : MonoBehaviour
{
    public Transform leaderboardContainer;
    public LeaderboardElement leaderboardElement;
    public GameObject noEntryObject;

    public Button nextButton;
    public Button prevButton;

    public Button goToMyLeagueButton;

    /// <summary>
    /// Page index starting at 0; league 2 asks for 100 entries from offset 200.
    /// </summary>
    private int currentLeague;
    private int entryCount;

    public LeaderboardElement ownLeaderboardEntry;

    public List<LeaderboardElement> firstTrheeElement;

    public void Awake()
    {
        currentLeague = 0;
        RefreshLayout();
    }

    public void RefreshLayout()
    {
        RefreshLeaderboard();
        if (BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData == null)
        {
            // While the player has no leaderboard data, the own row shows "?" for rank and score
            // beside the profile's display name.
            ownLeaderboardEntry.Initialize("?", BackendManager.Instance.playerProfile.displayName, "?");
        }
        else
        {
            ownLeaderboardEntry.Initialize(BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData);
        }
    }

    private void RefreshLeaderboard()
    {
        // The buttons stay disabled until a successful response; a failure only logs, so they
        // remain off.
        nextButton.interactable = false;
        prevButton.interactable = false;
        goToMyLeagueButton.interactable = false;
        BackendManager.Instance.leaderboardManager.GetEntries(currentLeague * 100, 100, OnLeaderboardSuccess, OnLeaderboardFailed);
    }

    private void RefreshMyLeaderboard()
    {
        nextButton.interactable = false;
        prevButton.interactable = false;
        goToMyLeagueButton.interactable = false;
        // Starts the page 50 ranks above the player, clamped at 0: rank 180 starts at 130 and rank
        // 30 starts at 0. currentLeague is unchanged, so next and previous move from the league
        // shown before.
        int safeRank = (int)Mathf.Max(BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData.Rank.GetValueOrDefault() - 50, 0);
        BackendManager.Instance.leaderboardManager.GetEntries(safeRank, 100, OnLeaderboardSuccess, OnLeaderboardFailed);
    }

    public void OnBackButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        MenuControl.Instance.LoadMenuItem(SceneManager.Scenes.MainMenu);
    }

    public void OnNextButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        // Stops at leagueCount, so the highest reachable index equals leagueCount.
        if (currentLeague >= BackendManager.Instance.leaderboardManager.leagueCount)
        {
            return;
        }

        currentLeague++;
        RefreshLeaderboard();
    }

    public void OnPrevButtonClicked()
    {
        if (currentLeague <= 0)
        {
            return;
        }

        currentLeague--;
        RefreshLeaderboard();
    }

    public void OnGoToMyLeagueClicked()
    {
        AudioManager.Instance.PlaySound("click");
        if (BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData == null)
        {
            return;
        }
        RefreshMyLeaderboard();
    }

    public void OnLeaderboardSuccess(List<LeaderboardData> entries)
    {
        // Old rows are removed first so the new page doesn't append to the previous one.
        ClearEntries();
        entryCount = entries.Count;
        // firstTrheeElement and firstThreeEntry each need at least three items; a null entry hides
        // that row's texts.
        for (int i = 0; i < 3; i++)
        {
            firstTrheeElement[i].Initialize(BackendManager.Instance.leaderboardManager.firstThreeEntry[i]);
        }

        foreach (var entry in entries)
        {
            CreateLeaderboardEntry(entry);
        }

        if (BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData != null)
        {
            ownLeaderboardEntry.Initialize(BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData);
        }

        UpdateNavButtons();
    }

    public void OnLeaderboardFailed(string error)
    {
        Debug.LogError("OnLeaderboardFailed: " + error);
    }

    void UpdateNavButtons()
    {
        noEntryObject.SetActive(entryCount == 0);
        nextButton.interactable = (currentLeague < BackendManager.Instance.leaderboardManager.leagueCount);
        prevButton.interactable = (currentLeague > 0);
        goToMyLeagueButton.interactable = BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData != null;
    }

    private void CreateLeaderboardEntry(LeaderboardData data)
    {
        var element = GameObject.Instantiate(leaderboardElement, leaderboardContainer);
        element.Initialize(data);
    }

    private void ClearEntries()
    {
        // Destroy takes effect at the end of the frame, so childCount and the child indices stay
        // stable while the loop runs.
        for (int i = 0; i < leaderboardContainer.childCount; i++)
        {
            GameObject.Destroy(leaderboardContainer.GetChild(i).gameObject);
        }
    }
}
