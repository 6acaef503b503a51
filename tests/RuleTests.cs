// The rules the game rests on: matching, endings, events, levels, buying limits, saves, backend errors, leaderboard, tags, offline.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using EventType = GameplayEventControl.eEventTypes;
using Tile = BaseBlockControl.eTileTypes;

/// <summary>
/// Most tests pause a round, clear its grid and paint blocks directly, reading the score change
/// each paint causes.
/// </summary>
public class RuleTests
{
    static ColorConfigurations.ColorConfig Colour(Tile tile) => ColorConfigurations.Instance.GetConfigByType(tile);

    // A round paused before its first landing, its grid cleared.
    static GridControl PausedRound()
    {
        Play.Start();
        Play.StartRound();
        Play.Tap("pauseButton");
        GridControl.Instance.ClearAllBlock();
        return GridControl.Instance;
    }

    /// <summary>
    /// Each cell is two digits, row then column, so "21" is row 2, column 1, and indices above 9
    /// cannot be written; the return value is the score added by all the paints together.
    /// </summary>
    static int Paint(GridControl grid, Tile tile, params string[] cells)
    {
        int score = GameplayControl.Instance.score;
        foreach (var cell in cells)
            grid.ColorizeBlock(Play.Block(cell[0] - '0', cell[1] - '0'), Colour(tile));
        return GameplayControl.Instance.score - score;
    }

    [Theory]
    [InlineData(GridControl.eMatchType.Line, "00 01 02 03", 25)]
    [InlineData(GridControl.eMatchType.Neighbour, "00 10 11 21", 25)]
    [InlineData(GridControl.eMatchType.Mixed, "00 01 02 10 03", 30)]
    [InlineData(GridControl.eMatchType.Mixed, "00 10 11 21", 5)]
    public void MatchScoresFivePerMatchedBlockOnTopOfTheLanding(GridControl.eMatchType match, string cells, int lastLanding)
    {
        var grid = PausedRound();
        grid.matchType = match;
        // A layout large enough for the cells used, which reach row 2 and column 3.
        grid.InitializeGrid(grid.gridConfigs[3], null);
        Host.Wait(2);
        var painted = cells.Split(' ');
        // All blocks but the last are painted without measuring, so only the last landing is
        // compared: 5 for the landing plus 5 for each matched block, for example 5 + 4 × 5 = 25
        // for a line of four.
        Paint(grid, Tile.Blue, painted.Take(painted.Length - 1).ToArray());
        // In the Mixed cases, the line of four plus 10 gives 5 + 5 × 5 = 30, while the diagonal
        // chain 00 10 11 21 matches nothing and gives only the landing's 5.
        Assert.Equal(lastLanding, Paint(grid, Tile.Blue, painted.Last()));
    }

    [Fact]
    public void RepaintingScoresTwoAndAnotherColourOnAPaintedBlockEndsTheRound()
    {
        var grid = PausedRound();
        // First paint 5, same colour again 2, and another colour on a painted block adds nothing,
        // leaves the block purple and ends the round.
        Assert.Equal(5, Paint(grid, Tile.Purple, "00"));
        Assert.Equal(2, Paint(grid, Tile.Purple, "00"));
        Assert.Equal(0, Paint(grid, Tile.Orange, "00"));
        Assert.Equal(Tile.Purple, Play.Block(0, 0).currentTileType);
        Assert.Equal(GameStateManager.GameplayStates.ENDING, Play.State);
    }

    [Fact]
    public void EventsQueueAGridChangeAtTheLayoutsLimitOneSpecialOfEachTypeAndNoCoinDropWhileACoinLies()
    {
        PausedRound();
        var events = GameplayEventControl.Instance;
        events.gameplayEvents.Clear();
        // At 50 points a layout change is due, so the next event changes the grid; once the check
        // mark is at 50, a colour event follows and the mark stays where it is.
        GameplayControl.Instance.AddScore(50);
        Assert.IsType<GridConfigGameplayEvent>(events.GenerateEvent(false));
        events.lastCheckPlayerScore = 50;
        Assert.IsType<ColorGameplayEvent>(events.GenerateEvent(false));
        Assert.Equal(50, events.lastCheckPlayerScore);

        events.gameplayEvents.Clear();
        events.lastCheckPlayerScore = 0;
        // With every chance at 1, the first three draws are the three specials in some order, and
        // the fourth is a colour change because each special may be queued only once; sorting by
        // the enum values makes the comparison independent of draw order.
        events.customEventChances.ForEach(c => c.eventChance = 1);
        var types = Enumerable.Range(0, 4).Select(i => events.GenerateEvent().eventType).ToList();
        Assert.Equal(new[] { EventType.ClearColor, EventType.Rainbow, EventType.CoinDrop, EventType.ColorChange },
            types.Take(3).OrderBy(t => t).Append(types[3]).ToArray());
        // While the dropped coin lies on the grid, no coin-drop event is drawn, even with its
        // chance at 1.
        GameplayControl.Instance.DropCoin();
        events.gameplayEvents.Clear();
        Assert.Equal(new[] { EventType.ColorChange, EventType.ClearColor, EventType.Rainbow },
            Enumerable.Range(0, 3).Select(i => events.GenerateEvent().eventType).OrderBy(t => t).ToArray());
    }

    [Fact]
    public void LevelUpGainsOneLevelPerCallWithThatLevelsRewards()
    {
        Play.Start();
        var p = Play.Profile;
        // Although 300 XP covers more than one level, one call rises only to level 2, adding 100
        // coins (150 to 250), the cube character and the popup flag.
        p.AddXP(300);
        Assert.Equal(2, p.playerLevel);
        Assert.Equal(250, p.coins);
        Assert.Contains("character_cube", p.unlockedCharacters);
        Assert.Equal(1, PlayerPrefs.GetInt("showLevelUpPopupOnStart"));
        // A call with no new XP still raises one level, here to 3, adding a diamond (1 to 2) and
        // the night map.
        p.AddXP(0);
        Assert.Equal(3, p.playerLevel);
        Assert.Equal(2, p.diamonds);
        Assert.Contains("map_night", p.unlockedMaps);
        p.AddXP(1100);
        for (int i = 0; i < 3; i++)
            p.AddXP(0);
        Assert.Equal(7, p.playerLevel);
        Assert.Equal(750, p.coins);
        Assert.Equal(4, p.diamonds);
        Assert.Equal(0, PlayerPrefs.GetInt("showLevelUpPopupOnStart"));
        // From level 7, four calls reach 10, not 11.
        for (int i = 0; i < 4; i++)
            p.AddXP(1000);
        Assert.Equal(10, p.playerLevel);
    }

    [Fact]
    public void BuyingCharactersUpgradesAndPowerupsStopsAtTheirLimits()
    {
        Play.Start();
        var p = Play.Profile;
        // The first call fails because the character is locked, the second because 150 coins are
        // not enough; with 10000 coins the purchase costs 250, and a second purchase of an owned
        // character fails.
        Assert.False(p.BuyCharacter("character_cube"));
        p.UnlockCharacter("character_cube");
        Assert.False(p.BuyCharacter("character_cube"));
        p.AddCoin(9850);
        Assert.True(p.BuyCharacter("character_cube"));
        Assert.False(p.BuyCharacter("character_cube"));
        Assert.Equal(9750, p.coins);

        // Six attempts give five upgrade levels and four give three power-ups, and mixing the two
        // kinds fails; together these take 3950 of the 9750 coins, leaving 5800.
        Assert.Equal(5, Enumerable.Range(0, 6).Count(i => p.UpgradeItemLevel("upgrade_rainbow")));
        Assert.Equal(3, Enumerable.Range(0, 4).Count(i => p.BuyPowerup("ClearAll")));
        Assert.False(p.BuyPowerup("upgrade_coindrop"));
        Assert.False(p.UpgradeItemLevel("ClearAll"));
        Assert.Equal(5, p.GetUpgradeItemLevel("upgrade_rainbow"));
        Assert.Equal(3, p.GetPowerupCount("ClearAll"));
        Assert.Equal(9750 - 3000 - 950, p.coins);
        // The short wait lets the save request reach the server before its record is read.
        Host.Wait(0.1f);
        Assert.Equal(5800, (long)Play.Me()["profile"]["coins"]);
    }

    [Fact]
    public void LocalSaveIsUsedOnlyWhenNewerThanTheBackendsAndFromThisGameVersion()
    {
        Play.Start();
        var profile = Play.Profile;
        SaveManager.SaveProfile(profile);
        // A local save counts only when its save version is newer than the one given: one below is
        // accepted, an equal one is refused.
        Assert.Equal(profile.coins, SaveManager.LoadProfile(profile.saveVersion - 1).coins);
        Assert.Null(SaveManager.LoadProfile(profile.saveVersion));

        using (var file = File.Create(Path.Combine(Play.Folder, "Save", "PlayerData.dat")))
            new BinaryFormatter().Serialize(file, profile, new[] { new Header("saveVersion", 99), new Header("gameplayVersion", new Version(0, 9)) });
        Assert.Null(SaveManager.LoadProfile());
    }

    [Fact]
    public void RequestErrorWithoutCallbackIsKeptAndBlocksLaterFailuresUntilCleared()
    {
        Play.Start();
        string heard = null;
        Environment.SetEnvironmentVariable("GAMESPARKS_OFFLINE", "1");
        try
        {
            BackendRequestManager.SendRequest(new AccountDetailsRequest());
            Host.Wait(0.1f);
            // A failed request with no error callback leaves its response in
            // BackendRequestManager.error.
            var stored = BackendRequestManager.error;
            Assert.Contains("offline", stored.Errors.JSON);
            BackendRequestManager.SendRequest(new AccountDetailsRequest(), null, r => heard = "blocked");
            BackendRequestManager.SendRequest(new AccountDetailsRequest());
            Host.Wait(0.1f);
            // While that error is kept, a later failure neither calls its own error callback nor
            // replaces the stored error.
            Assert.Null(heard);
            Assert.Same(stored, BackendRequestManager.error);
            BackendRequestManager.ClearError();
            BackendRequestManager.SendRequest(new AccountDetailsRequest(), null, r => heard = r.Errors.JSON);
            Host.Wait(0.1f);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAMESPARKS_OFFLINE", null);
        }
        // After ClearError the next failure goes to its callback instead of being stored.
        Assert.Contains("offline", heard);
        Assert.Null(BackendRequestManager.error);
    }

    [Fact]
    public void LeaderboardPageSendsTopThreeToThePodiumAndCountsFullPages()
    {
        Play.Start();
        var board = BackendManager.Instance.leaderboardManager;
        // The first page holds ranks 1 to 100: the top three go to the podium list and the other
        // 97 start at rank 4, and one full page counts as one league.
        Assert.Equal(new long?[] { 1, 2, 3 }, board.firstThreeEntry.Select(e => e.Rank));
        Assert.Equal("Ava", board.firstThreeEntry[0].UserName);
        Assert.Equal(2400, board.firstThreeEntry[0].Score);
        Assert.Equal(97, board.leaderboardEntries.Count);
        Assert.Equal(4, board.leaderboardEntries[0].Rank);
        Assert.Equal(1, board.leagueCount);
        Assert.Null(board.currentPlayerLeaderboardData);

        // A score of 2410 beats the top entry of 2400, so the player is ranked 1; the page
        // requested with 100 then holds ranks 101 to 121.
        board.SendScore(2410);
        board.GetEntries(100);
        Host.Wait(0.1f);
        Assert.Equal(1, board.currentPlayerLeaderboardData.Rank);
        Assert.Equal(Play.Profile.displayName, board.currentPlayerLeaderboardData.UserName);
        Assert.Equal(new long?[] { 101, 121 }, new[] { board.leaderboardEntries.First().Rank, board.leaderboardEntries.Last().Rank });
    }

    [Theory]
    [InlineData("Upgrade", CatalogItemModel.CatalogItemTypes.upgrade)]
    [InlineData("platform,coinpack", CatalogItemModel.CatalogItemTypes.platform)]
    [InlineData("coinpack", CatalogItemModel.CatalogItemTypes.coinpack)]
    [InlineData("powerup", CatalogItemModel.CatalogItemTypes.powerup)]
    [InlineData("removead", CatalogItemModel.CatalogItemTypes.removead)]
    [InlineData("", CatalogItemModel.CatalogItemTypes.unknow)]
    public void CatalogueTagsGiveTheItemType(string tags, CatalogItemModel.CatalogItemTypes type)
    {
        var good = new ListVirtualGoodsResponse._VirtualGood(new GSData { ["shortCode"] = "item", ["tags"] = tags });
        Assert.Equal(type, new CatalogItemModel(good).itemType);
    }

    [Fact]
    public void OfflineLoginFallsBackToTheLocalSave()
    {
        Play.Start();
        var name = Play.Profile.displayName;
        // 150 starting coins plus 50 are saved locally, so the offline restart must show 200 from
        // that save.
        Play.Profile.AddCoin(50);
        BackendManager.Instance.SaveProfile();
        Environment.SetEnvironmentVariable("GAMESPARKS_OFFLINE", "1");
        try
        {
            Play.Start(again: true);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAMESPARKS_OFFLINE", null);
        }
        Assert.False(BackendManager.Instance.IsLoggedIn);
        Assert.Equal(name, Play.Profile.displayName);
        Assert.Equal("200", Play.Text("coinPanelText"));
    }
}
