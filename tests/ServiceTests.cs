// Rewarded video, music and sounds, title data, utilities.
using System.IO;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests cover ad rewards, audio, title data and the small utility classes, each on a freshly
/// started program.
/// </summary>
public class ServiceTests
{
    [Fact]
    public void RewardedVideoGivesCoinsAndHidesForACooldownAfterTheThirdWatch()
    {
        Play.Start();
        // Three watches at 50 coins each raise 150 to 300, on screen and on the server, after
        // which the button stays hidden.
        for (int i = 0; i < 3; i++)
            Play.Tap("watchVideoButton");
        Host.Wait(3);
        Assert.Equal("300", Play.Text("coinPanelText"));
        Assert.Equal(300, (long)Play.Me()["profile"]["coins"]);
        Assert.False(Play.Shown("watchVideoButton"));
    }

    [Fact]
    public void AmbientMusicFollowsTheScenesAndButtonsClick()
    {
        Play.Start();
        AudioSource Source(string name) => AudioManager.Instance.GetConfigByName(name).audioSource;
        Assert.True(Source("menuAmbient").isPlaying);
        // Volumes are compared to two decimal places.
        Assert.Equal(0.6f, Source("menuAmbient").volume, 2);
        Assert.False(Source("click").isPlaying);
        Play.Tap("gameplayButton", 6);
        Assert.True(Source("click").isPlaying);
        Assert.False(Source("menuAmbient").isPlaying);
        Assert.True(Source("gameplayAmbient").isPlaying);
        Assert.Equal(0.5f, Source("gameplayAmbient").volume, 2);
        // The round after the tutorial loads the same ambient again before its fade-out has ended.
        Play.Tap("cancelButton", 6);
        Assert.True(Source("gameplayAmbient").isPlaying);
        Assert.Equal(0.5f, Source("gameplayAmbient").volume, 2);
    }

    [Fact]
    public void TitleDataIsFetchedAndTheItemDescriptorsTakeItsValues()
    {
        var chances = (JArray)Build.Settings["Persistent"]["CatalogItemConfiguration"]["upgradeItemConfigs"][0]["chancesPerLevel"];
        var kept = chances.DeepClone();
        // ReplaceAll leaves a single 0.9 in the configured array, yet the descriptor ends up with
        // five values and a max level of 5, so they come from the title data.
        chances.ReplaceAll(new JValue(0.9));
        try
        {
            Play.Start();
        }
        finally
        {
            // The build settings are shared by later tests, so the original values are put back
            // even if the start fails.
            chances.ReplaceAll(kept.Children());
        }
        var titleData = BackendManager.Instance.titleDataManager;
        Assert.True(titleData.HasPropertySetKey("upgrades"));
        Assert.Equal("Clear All", titleData.GetPropertyValue<GSData>("ClearAll").GetString("name"));
        var rainbow = CatalogItemConfiguration.Instance.GetCatalogItemDescriptor("upgrade_rainbow");
        Assert.Equal(new[] { 0.02f, 0.04f, 0.06f, 0.08f, 0.1f }, rainbow.ChancesPerLevel);
        Assert.Equal(5, rainbow.MaxLevel);
    }

    /// <summary>
    /// A bare subclass, used only to check that the singleton is created once and named after its
    /// type.
    /// </summary>
    class Clock : ZalvovexUtils.CreatedSingleton<Clock>
    {
    }

    [Fact]
    public void UtilitiesPoolObjectsKeepSavedValuesAndPreloadTheDeviceId()
    {
        Play.Start(seconds: 0);
        var config = Path.Combine(Application.streamingAssetsPath, "UserIds", "config");
        Directory.CreateDirectory(Path.GetDirectoryName(config));
        // Only the first line of the file becomes the ID, as the server record checked below
        // shows.
        File.WriteAllText(config, "device-42\nrest");
        SemiPersistentDeviceId.PreloadUserIdFromConfig();
        SemiPersistentDeviceId.UseDeviceIdFromFile = true;
        try
        {
            // Read before the config has loaded: the same new ID each time.
            Assert.Equal(SemiPersistentDeviceId.DeviceId, SemiPersistentDeviceId.DeviceId);
            Host.Wait(6);
        }
        finally
        {
            SemiPersistentDeviceId.UseDeviceIdFromFile = false;
        }
        // The login done during the six-second wait sent the ID read from the file.
        Assert.Equal("device-42", (string)Play.Me()["deviceId"]);

        new GameObject("pool").AddComponent<ZalvovexPool>();
        var prefab = new GameObject("bullet");
        var bullet = ZalvovexPool.Spawn(prefab, Vector3.one, Quaternion.identity);
        // A despawned object is deactivated by the next check and handed back by the next spawn of
        // the same prefab rather than copied again.
        ZalvovexPool.Despawn(bullet);
        Host.Wait(0.1f);
        Assert.False(bullet.activeSelf);
        Assert.Same(bullet, ZalvovexPool.Spawn(prefab));
        Host.Wait(0.1f);
        Assert.True(bullet.activeSelf);

        Assert.Same(Clock.Instance, Clock.Instance);
        Assert.Equal("Clock", Clock.Instance.name);
        var timer = new PreciseTimer(Clock.Instance);
        // A 0.5-second goal has not passed after 0.4 seconds but has after 0.6.
        timer.WaitForSeconds(0.5f);
        Host.Wait(0.4f);
        Assert.False(timer.GoalPassed());
        Host.Wait(0.2f);
        Assert.True(timer.GoalPassed());
        Assert.True(9.ContainsLayer(LayerConfiguration.Instance.deadZoneLayer));
        // The same seed gives the same three draws.
        RandomNumberGenerator.Initialize(7);
        var draws = Enumerable.Range(0, 3).Select(i => RandomNumberGenerator.Range(0, 1000)).ToList();
        RandomNumberGenerator.Initialize(7);
        Assert.Equal(draws, Enumerable.Range(0, 3).Select(i => RandomNumberGenerator.Range(0, 1000)));

        // A value written before the restart on the same folder is read back as 7, and a key never
        // written gives its default of 3.
        new SavedValue.Int("best", 3).value = 7;
        Play.Start(again: true, seconds: 0);
        Assert.Equal(7, new SavedValue.Int("best", 3).value);
        Assert.Equal(3, new SavedValue.Int("other", 3).value);
    }
}
