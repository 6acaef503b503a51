// Start-up, login and profile, main menu, Google Play sign-in.
using System;
using GameSparks.Api.Responses;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Each test begins with Play.Start, which gives the program a new data folder unless again is set,
/// so the tests share no saved state.
/// </summary>
public class MenuTests
{
    [Fact]
    public void StartUpFadesFromEntrySceneToMenuCoreAndKeepsTheManagers()
    {
        // With zero seconds the entry scene is still up when checked, and the six seconds waited
        // afterwards cover the fade into the menu.
        Play.Start(seconds: 0);
        var backend = BackendManager.Instance;
        Assert.True(Play.Shown("EntryScene"));
        Host.Wait(6);
        Assert.False(Play.Shown("EntryScene"));
        Assert.True(Play.Shown("Persistent"));
        // The same manager object must survive the scene change, not a second instance created by
        // the menu scene.
        Assert.Same(backend, BackendManager.Instance);
        // A fresh profile shows 150 coins and 0 of the 100 XP needed for the next level.
        Assert.Equal("150", Play.Text("coinPanelText"));
        Assert.Equal("0/100", Play.Text("xpPanelText"));
    }

    [Fact]
    public void DeviceLoginLoadsTheProfileCatalogueAndOwnershipAndSavesLocally()
    {
        Play.Start();
        var server = Play.Server();
        var me = Play.Me(server);
        Assert.True(BackendManager.Instance.IsLoggedIn);
        // The device ID kept in PlayerPrefs is the key the server stored for the single player it
        // knows.
        Assert.Equal(PlayerPrefs.GetString("SavedDeviceId"), (string)me["deviceId"]);
        Assert.True((bool)me["profile"]["isInitialized"]);
        Assert.Equal(Play.Profile.displayName, SaveManager.LoadProfile().displayName);
        Assert.Equal(7, BackendManager.Instance.catalogManager.GetItems().Count);

        // Editing the server file and restarting on the same folder shows the server's values
        // winning over the earlier local save, which is then overwritten with 999.
        me["profile"]["coins"] = 999;
        me["goods"]["coinpack_small"] = 2;
        Play.Save(server);
        Play.Start(again: true);
        Assert.Equal("999", Play.Text("coinPanelText"));
        Assert.Equal(999, SaveManager.LoadProfile().coins);
        var pack = BackendManager.Instance.catalogManager.GetItemsById("coinpack_small");
        Assert.True(pack.isOwned);
        Assert.Equal(2u, pack.ownedItemCount);

        // The requests after the login fail: the wait ends and the game plays from the local save.
        Play.Start(again: true, seconds: 0);
        // Only constructed: its override switches the backend offline as soon as an authentication
        // succeeds, so login works and every later request fails.
        new OfflineAfterLogin();
        try
        {
            Host.Wait(6);
        }
        finally
        {
            // The variable is process-wide, so it is cleared even when the wait throws; otherwise
            // later tests would start offline.
            Environment.SetEnvironmentVariable("GAMESPARKS_OFFLINE", null);
        }
        Assert.False(BackendManager.Instance.IsLoggedIn);
        // The login is lost, but the coins still come from the local save written in the first
        // restart above.
        Assert.Equal("999", Play.Text("coinPanelText"));
    }

    class OfflineAfterLogin : AbstractBackendManager
    {
        /// <summary>
        /// Only an authentication response sets the flag; every other response passes through
        /// unchanged.
        /// </summary>
        public override void OnGSRequestSuccess<T>(T response)
        {
            if (response is AuthenticationResponse)
                Environment.SetEnvironmentVariable("GAMESPARKS_OFFLINE", "1");
        }
    }

    [Fact]
    public void MainMenuShowsHeaderScoresBadgeAndAfterLevelUpsTheLevelUpAndRatePopups()
    {
        Play.Start();
        Assert.Equal("1", Play.Text("gemPanelText"));
        Assert.Equal("1", Play.Text("currentLevelText"));
        Assert.Equal("0", Play.Text("lastscore"));
        Assert.Equal("0", Play.Text("highscore"));
        Assert.Equal("4", Play.Text("shopNotificationText"));

        // Each AddXP call raises at most one level (see RuleTests), so these two calls take a
        // fresh profile from level 1 to 3, the number the popup shows.
        Play.Profile.AddXP(100);
        Play.Profile.AddXP(150);
        Play.Tap("shopButton", 3);
        Assert.True(Play.Shown("ShopCanvas"));
        Host.Key("Escape");
        Host.Wait(3);
        Assert.False(Play.Shown("ShopCanvas"));
        Assert.Equal("3", Play.Text("levelupLevelText"));
        Play.Tap("levelupOkButton", 2);
        Assert.False(Play.Shown("levelupPanel"));
        Assert.True(Play.Shown("ratePanel"));
        // Showing the popup resets the start-up flag, so it does not come back on the next launch.
        Assert.Equal(0, PlayerPrefs.GetInt("showLevelUpPopupOnStart"));
        Play.Tap("rateOkButton", 2);
        Assert.True((bool)Play.Me()["profile"]["appRated"]);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GooglePlaySignInLinksTheAccountOrFallsBackToDeviceLogin(bool signInFails)
    {
        Play.Start();
        var user = BackendManager.Instance.UserID;
        // The flag is static on the sign-in class and is reset in the finally block so later tests
        // sign in normally.
        PlayGamesPlatform.SignInFails = signInFails;
        try
        {
            Play.Tap("googleLoginButton", 4);
        }
        finally
        {
            PlayGamesPlatform.SignInFails = false;
        }
        // In both cases the user ID stays the same: the Google account is linked to the logged-in
        // player, or the device login remains.
        Assert.Equal(user, BackendManager.Instance.UserID);
        // The Google ID is written to the server record only when sign-in succeeds.
        Assert.Equal(signInFails ? null : "g10000000001", (string)Play.Me()["googleId"]);
        Assert.Equal(signInFails, Play.Shown("googleLoginPanel"));
        Assert.False(Play.Shown("loggingInPanel"));
        Play.Tap("shopButton", 3);
        Play.Tap("currencyButton", 2);
        Assert.Equal(7, Play.Texts("itemName").Length);
        StandInBilling.ApproveNextPurchase();
        Play.Tap("buyButton", 2, 7);
        // The test expects the server's diamond count to be 11 after the purchase approved above.
        Assert.Equal(11, (long)Play.Me()["profile"]["diamonds"]);
    }
}
