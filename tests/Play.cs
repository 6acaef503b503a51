// Shared helpers of the tests: start the program on a fresh data folder and read what the player sees or what is saved.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static string Folder { get; private set; }

    public static PlayerProfileData Profile => BackendManager.Instance.playerProfile;

    // Starts the program on a new data folder (or again on the last one) and runs it for the given seconds.
    public static void Start(bool again = false, float seconds = 6)
    {
        if (!again)
        {
            if (Directory.Exists(Folder ?? ""))
                Directory.Delete(Folder, true);
            Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        }
        NewProcess();
        Host.Start(Folder);
        Host.Wait(seconds);
    }

    // A new process starts with the game's static state unset.
    static void NewProcess()
    {
        BackendRequestManager.ClearServicies();
        BackendRequestManager.ClearError();
        foreach (var (type, name) in new[] { (typeof(PurchaseManager), "storeController"), (typeof(PurchaseManager), "storeExtensionProvider"),
            (typeof(MainMenuControl), "showShopPopup"), (typeof(MenuControl), "initializedMusic") })
        {
            var field = type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
    }

    // The texts of the active Text objects with this name, in screen order.
    public static string[] Texts(string name) => Regex.Matches(Host.Look(), "(^|/)" + Regex.Escape(name) + ": \"(.*)\"\r?$", RegexOptions.Multiline)
        .Cast<Match>().Select(m => m.Groups[2].Value).ToArray();

    public static string Text(string name) => Texts(name).FirstOrDefault();

    public static bool Shown(string name) => !Host.Look(name).StartsWith("no active object");

    public static void Tap(string name, float seconds = 1, int n = 1)
    {
        Assert.True(Host.Tap(name, n), "no button " + name);
        Host.Wait(seconds);
    }

    // Runs the game until the condition holds, at most the given seconds.
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.1f)
            Host.Wait(0.1f);
        return condition();
    }

    static string ServerFile => Path.Combine(Folder, "gamesparks-server.json");

    public static JObject Server() => JObject.Parse(File.ReadAllText(ServerFile));

    public static void Save(JObject server) => File.WriteAllText(ServerFile, server.ToString());

    // The one real player the server knows.
    public static JObject Me(JObject server = null) => (JObject)((JObject)(server ?? Server())["players"]).Properties().Single().Value;

    static GameStateManager Round => GameplayControl.Instance?.gameStateManager ?? TutorialControl.Instance?.gameStateManager;

    public static GameStateManager.GameplayStates? State => Round?.gameplayState;

    public static int Score => GameplayControl.Instance?.score ?? TutorialControl.Instance.score;

    // From the main menu into a round: the first one opens the tutorial, whose skip button leads on to the round.
    public static void StartRound()
    {
        Tap("gameplayButton", 6);
        Tap("cancelButton");
        Assert.True(Until(() => GameplayControl.Instance != null && State == GameStateManager.GameplayStates.NORMAL, 10));
    }

    public static BaseBlockControl Block(int row, int column) =>
        CharacterControl.Instance.GetBlock(GridControl.Instance.container.position + new Vector3(column, 0, -row) * GridControl.Instance.blockSpacing);

    static bool Safe(BaseBlockControl b) => b != null && (!(GameplayEventControl.Instance.currentEvent is ColorGameplayEvent e)
        || b.currentTileType == BaseBlockControl.eTileTypes.None || b.currentTileType == e.colorConfig.tileType);

    // One bounce of the ball: on its way down it swipes to the given neighbour, or (when steering) to one the current colour
    // may land on, then lands.
    public static void Bounce(bool steer = true, int rows = 0, int columns = 0)
    {
        var ball = CharacterControl.Instance;
        int score = Score;
        Until(() => !ball.isGrounded && ball.rigid.velocity.y < 0, 3);
        var here = ball.GetBlock(ball.transform.position);
        foreach (var (row, column, dx, dy) in new[] { (0, 1, 64, 77), (0, -1, -64, -77), (1, 0, 77, -64), (-1, 0, -77, 64) })
            if (rows == 0 && columns == 0 ? steer && here != null && !Safe(here) && Safe(Block(here.rowIndex + row, here.columnIndex + column))
                : row == rows && column == columns)
            {
                Host.Drag(dx, dy);
                break;
            }
        Until(() => Score != score || State != GameStateManager.GameplayStates.NORMAL, 3);
    }
}
