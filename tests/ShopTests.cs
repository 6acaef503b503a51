// The shop's characters, upgrades and currencies, the leaderboard, the profile, a store purchase.
using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Starts from the shop screen, then the second next tap reaches the cube, which shows a level
    /// lock until the unlock tap hides it. Afterwards the coin panel should read 100 and the gem
    /// panel 0. The backend profile must record the cube as both selected and owned, so the choice
    /// was persisted and not only shown locally.
    /// </summary>
    [Fact]
    public void ShopCharactersAreBrowsedUnlockedWithAGemBoughtAndSelected()
    {
        Play.Start();
        Play.Profile.AddCoin(200);
        Play.Tap("shopButton", 3);
        Assert.Equal("Sphere", Play.Texts("characterName").Last());
        Play.Tap("nextButton", 2);
        Assert.Equal("Cube", Play.Texts("characterName").Last());
        Assert.Equal("available from level 2!", Play.Text("unlockLevelText"));
        Play.Tap("unlockButton");
        Assert.False(Play.Shown("unlockLevelText"));
        Play.Tap("characterBuyButton");
        Play.Tap("characterSelectButton", 3);
        Assert.False(Play.Shown("characterSelectButton"));
        Assert.Equal("100", Play.Text("coinPanelText"));
        Assert.Equal("0", Play.Text("gemPanelText"));
        var profile = Play.Me()["profile"];
        Assert.Equal("character_cube", (string)profile["selectedCharacterId"]);
        Assert.Contains("character_cube", profile["ownedCharacters"].Values<string>());
    }

    /// <summary>
    /// Of the 5000 coins added, 1200 remain, so 3800 are spent across the eight buy taps. Five taps
    /// on the same entry take upgrade_rainbow to level 5, where its price turns to MAX and its info
    /// reads 10%.
    /// </summary>
    [Fact]
    public void ShopUpgradesAndPowerupsAreBoughtLevelByLevelUpToMax()
    {
        Play.Start();
        Play.Profile.AddCoin(5000);
        Play.Tap("shopButton", 3);
        Play.Tap("upgradeButton", 2);
        Play.Tap("buyButton", 1, 2);
        // After the first purchase, the prices and chance texts show the next level's cost and
        // odds.
        Assert.Equal(new[] { "150", "200", "120", "150" }, Play.Texts("itemPrice"));
        Assert.Equal(new[] { "7%", "5%", "5%" }, Play.Texts("chanceText"));
        for (int i = 0; i < 4; i++)
            Play.Tap("buyButton", 1, 2);
        for (int i = 0; i < 3; i++)
            Play.Tap("buyButton", 1, 1);
        Assert.Equal(new[] { "MAX", "MAX", "120", "150" }, Play.Texts("itemPrice"));
        Play.Tap("infoButton", 2, 2);
        Assert.Equal("Upgrade chance is 10%", Play.Text("infoContent"));
        Assert.Equal(1200, Play.Profile.coins);
        var profile = Play.Me()["profile"];
        Assert.Equal(5, (int)profile["upgradeLevels"]["upgrade_rainbow"]);
        Assert.Equal(3, (int)profile["powerups"]["ClearAll"]);
    }

    /// <summary>
    /// The coin pack costs the player's gems, leaving 250 coins and 0 gems. A second attempt fails
    /// with insufficient funds, and the goods count stays at 1.
    /// </summary>
    [Fact]
    public void ShopCoinPackIsPaidWithGemsThroughTheBackendAndStoreItemsAnswerUnpaid()
    {
        Play.Start();
        Play.Tap("shopButton", 3);
        Play.Tap("currencyButton", 2);
        Play.Tap("buyButton", 2, 4);
        Assert.StartsWith("Congratulations, you successfully purchased Pile of Coins.", Play.Text("infoContent"));
        Play.Tap("infoOkButton", 3);
        Assert.Equal("250", Play.Text("coinPanelText"));
        Assert.Equal("0", Play.Text("gemPanelText"));
        Play.Tap("buyButton", 2, 4);
        Assert.Equal("Insufficient funds!", Play.Text("infoContent"));
        Play.Tap("infoOkButton");
        // Without ApproveNextPurchase, the store item is refused, in contrast to the last test.
        Play.Tap("buyButton", 2, 7);
        Assert.Equal("Something went wrong, please try again later!", Play.Text("infoContent"));
        var me = Play.Me();
        Assert.Equal(250, (long)me["profile"]["coins"]);
        Assert.Equal(0, (long)me["profile"]["diamonds"]);
        Assert.Equal(1, (long)me["goods"]["coinpack_small"]);
    }

    [Fact]
    public void LeaderboardShowsThePodiumPagesOwnEntryAndMyLeague()
    {
        Play.Start();
        // Sets the player's score to 1010 in the server document and saves it before the
        // leaderboard opens, so the own entry shows that score at rank 71.
        var server = Play.Server();
        Play.Me(server)["score"] = 1010;
        Play.Save(server);
        Play.Tap("leaderboardButton", 3);
        Assert.Contains("text \"Ava\"", Host.Look("podium"));
        Assert.Contains("text \"Chloe\"", Host.Look("podium"));
        Assert.Contains("text \"71\"", Host.Look("ownLeaderboardEntry"));
        Assert.Contains("text \"1010\"", Host.Look("ownLeaderboardEntry"));
        // Skips the first four positionText entries so the checks read the paged list; the first
        // page starts at 4.
        string[] Ranks() => Play.Texts("positionText").Skip(4).ToArray();
        Assert.Equal("4", Ranks().First());
        Play.Tap("nextButton", 2);
        // Next page runs from 101 to 121.
        Assert.Equal(new[] { "101", "121" }, new[] { Ranks().First(), Ranks().Last() });
        Play.Tap("goToMyLeagueButton", 2);
        Assert.Equal("22", Ranks().First());
    }

    [Fact]
    public void ProfileShowsTheLevelTrackAndChangesNameAndMute()
    {
        Play.Start();
        // 50 XP puts the level slider at 0.06 on level 1.
        Play.Profile.AddXP(50);
        Play.Tap("profileButton", 3);
        var look = Host.Look();
        Assert.Contains("[slider]: 0.06", look);
        Assert.Single(Play.Texts("levelText"), "1");
        // Pressing Space and waiting must leave the XP at 50.
        Host.Key("Space");
        Host.Wait(1);
        Assert.Equal(50, Play.Profile.playerXp);
        Play.Tap("editNameButton", 2);
        Assert.True(Host.Type("nameChangeInput", "Tester"));
        Play.Tap("nameChangeOkButton", 2);
        Assert.Equal("Tester", Play.Text("playerName"));
        Play.Tap("muteButton");
        // Mute takes effect on the menuAmbient audio source right away, and is also stored on the
        // profile.
        Assert.True(AudioManager.Instance.GetConfigByName("menuAmbient").audioSource.mute);
        var profile = Play.Me()["profile"];
        Assert.Equal("Tester", (string)profile["displayName"]);
        Assert.True((bool)profile["audioMuted"]);
    }

    [Fact]
    public void StorePurchaseApprovedByTheTestIsGrantedThroughTheBackendForThatItemAlone()
    {
        Play.Start();
        Play.Tap("shopButton", 3);
        Play.Tap("currencyButton", 2);
        // Approves only the next billing purchase, so this one tap on the gem pack succeeds.
        StandInBilling.ApproveNextPurchase();
        Play.Tap("buyButton", 2, 7);
        Assert.StartsWith("Congratulations, you successfully purchased Handful of Gems.", Play.Text("infoContent"));
        Play.Tap("infoOkButton", 3);
        // Gems rise to 11, and gempack_small is counted once.
        Assert.Equal("11", Play.Text("gemPanelText"));
        var me = Play.Me();
        Assert.Equal(11, (long)me["profile"]["diamonds"]);
        Assert.Equal(1, (long)me["goods"]["gempack_small"]);
        // adsRemoved stays false on both the server and the local profile, so the grant covers
        // that item alone.
        Assert.False((bool)me["profile"]["adsRemoved"]);
        Assert.False(Play.Profile.adsRemoved);
    }
}
