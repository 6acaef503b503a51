// A round, pause, no more moves, end of round, the clear-all power-up, the tutorial.
using System.Linq;
using UnityEngine;
using Xunit;
using States = GameStateManager.GameplayStates;

/// <summary>
/// Most tests reach a round through Play.StartRound, which goes through the tutorial's skip button,
/// and then drive the ball with Play.Bounce.
/// </summary>
public class RoundTests
{
    [Fact]
    public void RoundCountsDownAndEachLandingPaintsAndScoresWhereTheSwipeMovedTheBall()
    {
        Play.Start();
        Play.Tap("gameplayButton", 6);
        Play.Tap("cancelButton");
        // The same two taps as Play.StartRound, done by hand so the countdown can be seen from its
        // first number.
        Assert.True(Play.Until(() => Play.Text("countDownText") == "3", 5));
        Host.Wait(1);
        Assert.Contains("eventItem(Clone) (90, 0, 0)", Host.Look("eventContainer"));
        Assert.True(Play.Until(() => Play.State == States.NORMAL, 5));
        // With steer false the ball lands back on its own block, so block 0,0 must take the
        // current event's colour.
        var colour = ((ColorGameplayEvent)GameplayEventControl.Instance.currentEvent).colorConfig.tileType;
        Play.Bounce(steer: false);
        Assert.Equal(colour, Play.Block(0, 0).currentTileType);
        Assert.Contains("_Color1_T", Host.Look("[0]Block_0,0"));
        // A swipe to the right neighbour moves the ball to x of about 1, within one decimal place.
        Play.Bounce(columns: 1);
        Assert.Equal(1, CharacterControl.Instance.transform.position.x, 1);
        Assert.NotEqual(BaseBlockControl.eTileTypes.None, Play.Block(0, 1).currentTileType);
        Host.Wait(2);
        // Two landings on unpainted blocks give 5 points each (see the Paint tests in RuleTests),
        // so the score must reach at least 10.
        Assert.True(int.Parse(Play.Text("scoreText")) >= 10);

        // On a layout of three rows and two columns a step right of the last column leaves the grid,
        // so the ball stays on its column.
        GridControl.Instance.selectedGridConfig.rowCount = 3;
        Play.Bounce(columns: 1);
        Assert.Equal(1, CharacterControl.Instance.transform.position.x, 1);

        // A coin touched while it still rises into view is not collected.
        var round = GameplayControl.Instance;
        // The waits of 0.7 and 1.1 seconds put the touch while the coin is still rising and then
        // allow time for a pickup that must not happen.
        round.DropCoin();
        Host.Wait(0.7f);
        CharacterControl.Instance.transform.position = round.spawnedCoinInstnce.transform.position;
        Host.Wait(1.1f);
        Assert.Equal(0, round.collectedCoins);
    }

    [Fact]
    public void PauseFreezesTheRoundAndResumesRestartsOrQuitsToTheMenuWithItsShopHint()
    {
        Play.Start();
        // 150 starting coins plus these 20 give the 170 checked after quitting, since the quit
        // round scored nothing.
        Play.Profile.AddCoin(20);
        Play.StartRound();
        Play.Tap("pauseButton");
        // The container's description is captured so that an unchanged snapshot after a second
        // shows the ball frozen, and a changed one after closing shows it moving again.
        var ball = Host.Look("characterContainer");
        Host.Wait(1);
        Assert.Equal(ball, Host.Look("characterContainer"));
        Assert.True(Play.Shown("pausePanel"));
        Play.Tap("closeButton", 2);
        Assert.Equal(States.NORMAL, Play.State);
        Assert.NotEqual(ball, Host.Look("characterContainer"));

        var round = GameplayControl.Instance;
        Play.Tap("pauseButton");
        Play.Tap("restartButton", 4);
        // A restart replaces the round controller rather than resetting the existing one.
        Assert.NotSame(round, GameplayControl.Instance);
        Assert.True(Play.Until(() => Play.State == States.NORMAL, 8));
        Play.Tap("pauseButton");
        Play.Tap("mainMenuButton", 6);
        Assert.Null(GameplayControl.Instance);
        Assert.Equal("170", Play.Text("coinPanelText"));
        Assert.True(Play.Shown("goToShopPanel"));
        Play.Tap("goButton", 4);
        Assert.True(Play.Shown("ShopCanvas"));
    }

    [Fact]
    public void NoMoreMovesPopupPausesAndCanBeTurnedOff()
    {
        Play.Start();
        Play.StartRound();
        var colour = ((ColorGameplayEvent)GameplayEventControl.Instance.currentEvent).colorConfig;
        // Purple is picked unless the current colour is purple, in which case orange is, so the
        // second colour always differs from the current one.
        var other = ColorConfigurations.Instance.GetConfigByType(
            colour.tileType == BaseBlockControl.eTileTypes.Purple ? BaseBlockControl.eTileTypes.Orange : BaseBlockControl.eTileTypes.Purple);
        // The pattern puts the current colour on 0,0 and 1,1 and the other colour on 0,1 and 1,0,
        // so every current-colour block has only other-colour blocks beside it in its row and
        // column.
        foreach (var (row, column) in new[] { (0, 0), (1, 1), (0, 1), (1, 0) })
            GridControl.Instance.ColorizeBlock(Play.Block(row, column), row == column ? colour : other);
        Host.Wait(1);
        Assert.True(Play.Shown("noMoreMovesPanel"));
        Assert.Equal(States.PAUSED, Play.State);
        // The don't-show-again toggle is stored on the profile, which the last assertion reads.
        Assert.True(Host.Toggle("noMoreToggle"));
        Play.Tap("noMoreMovesKeepTrying");
        Assert.Equal(States.NORMAL, Play.State);
        Assert.False(Play.Shown("noMoreMovesPanel"));
        Assert.True(Play.Profile.disableNoMorePopup);
    }

    [Fact]
    public void LostRoundSavesStatsOffersBuyBackAndShowsResultsWithAnAdEveryFifthLoss()
    {
        Play.Start();
        PlayerPrefs.SetInt("loseCounter", 3);
        PlayerPrefs.SetInt("disableNoMorePopup", 1);
        Play.StartRound();
        // Steering keeps the ball alive until 40 points, and then unsteered bounces let it land on
        // a wrong colour; 100 bounces bound the loop.
        for (int i = 0; i < 100 && Play.State == States.NORMAL; i++)
            Play.Bounce(steer: Play.Score < 40);
        var round = GameplayControl.Instance;
        int score = round.score;
        Host.Wait(2);
        Assert.Equal("YOU HAVE 1", Play.Text("gemText"));
        // Coins use integer division: a score of 45 adds 5 coins, plus each coin collected in the
        // round; XP is score / 10, so 45 gives 4.
        Assert.Equal(150 + score / 8 + round.collectedCoins, Play.Profile.coins);
        Assert.Equal(score / 10, Play.Profile.playerXp);
        Assert.Equal(score, PlayerPrefs.GetInt("lastScore"));
        Assert.Equal(4, PlayerPrefs.GetInt("loseCounter"));
        Assert.Equal(score, (long)Play.Me()["score"]);

        Play.Tap("buyBackButton");
        Assert.True(Play.Until(() => Play.State == States.NORMAL, 10));
        // The buy-back spends the profile's single diamond, so the second loss has none and the
        // buy-back button opens the shop popup instead.
        Assert.Equal(0, Play.Profile.diamonds);
        for (int i = 0; i < 100 && Play.State == States.NORMAL; i++)
            Play.Bounce(steer: false);
        Host.Wait(2);
        Play.Tap("buyBackButton");
        Assert.True(Play.Shown("gameplayShopPopup"));
        Play.Tap("cancelButton");
        Assert.False(Play.Shown("gameplayShopPopup"));
        Play.Tap("continueButton", 2);
        Assert.Equal(0, PlayerPrefs.GetInt("loseCounter"));
        Host.Tap();
        // The result panel shows the round's total score, which carries on after the buy-back.
        Assert.Contains($"text \"{round.score}\"", Host.Look("resultPanel"));
        Play.Tap("continueButton", 8);
        Assert.Equal(round.score.ToString(), Play.Text("lastscore"));
    }

    [Fact]
    public void ClearAllPowerupClearsTheGridOnce()
    {
        Play.Start();
        Play.Profile.BuyPowerup("ClearAll");
        Play.StartRound();
        Play.Bounce(steer: false);
        Assert.NotEqual(BaseBlockControl.eTileTypes.None, Play.Block(0, 0).currentTileType);
        Play.Tap("clearAllPowerupButton");
        Assert.True(new[] { (0, 0), (0, 1), (1, 0), (1, 1) }.All(c => Play.Block(c.Item1, c.Item2).currentTileType == BaseBlockControl.eTileTypes.None));
        Assert.False(Play.Shown("clearAllPowerupButton"));
        // One power-up bought and one used leave zero on the server, and the button disappears.
        Assert.Equal(0, (int)Play.Me()["profile"]["powerups"]["ClearAll"]);
    }

    [Fact]
    public void TutorialStepsLeadThroughMovingAndALevelChangeIntoTheRound()
    {
        Play.Start();
        Play.Tap("gameplayButton", 6);
        Assert.StartsWith("The top left corner", Play.Text("topText"));
        Play.Tap("continueButton", 2);
        Assert.StartsWith("The 'Clear All' powerup", Play.Text("bottomText"));
        Play.Tap("continueButton", 2);
        Assert.StartsWith("Swipe diagonally", Play.Text("topText"));
        Play.Bounce(columns: 1);
        Play.Bounce(steer: false);
        // One swipe and one plain landing should bring up the level-change step within four
        // seconds.
        Assert.True(Play.Until(() => Play.Text("topText")?.StartsWith("If you reach") == true, 4));
        Play.Tap("continueButton", 2);
        // Steered bounces, at most 60, until the closing step appears.
        for (int i = 0; i < 60 && Play.Text("topText")?.StartsWith("Congratulations") != true; i++)
            Play.Bounce();
        Assert.StartsWith("Congratulations", Play.Text("topText"));
        // The flag is set only by the last continue, which also saves it to the server and starts
        // the real round.
        Assert.False(Play.Profile.tutorialFinished);
        Play.Tap("continueButton", 6);
        Assert.True(Play.Profile.tutorialFinished);
        Assert.True((bool)Play.Me()["profile"]["tutorialFinished"]);
        Assert.NotNull(GameplayControl.Instance);
    }
}
