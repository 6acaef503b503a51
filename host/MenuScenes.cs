// Builders of the entry scene (persistent managers and configurations), MenuCore and MainMenu (what the Unity scene files would hold).
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScenes
{
    public const string EntryScene = "Entry";

    public static void Register()
    {
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder(EntryScene, BuildEntry);
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder("MenuCore", BuildMenuCore);
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder("MainMenu", BuildMainMenu);
    }

    /// <summary>
    /// Built directly by Host.Start and also registered as a scene. The configuration managers come
    /// first because character prefabs are built from CharacterConfiguration's list.
    /// </summary>
    public static void BuildEntry()
    {
        var s = Build.Settings["Persistent"];
        var root = Build.Go("Persistent");
        var t = root.transform;
        Build.Add<Persistent>(root);
        Manager<LevelConfiguration>(t, s);
        Manager<CatalogItemConfiguration>(t, s);
        Manager<ColorConfigurations>(t, s);
        Manager<LayerConfiguration>(t, s);
        var characters = Manager<CharacterConfiguration>(t, s);
        // Config i takes its prefab from entry i of the same settings array that populated the
        // list.
        for (int i = 0; i < characters.characterConfigs.Count; i++)
            characters.characterConfigs[i].characterPrefab = GameplayScenes.CharacterPrefab(s["CharacterConfiguration"]["characterConfigs"][i]);

        // SceneManager is created without Fill, so its fader is made by hand: an inactive child
        // whose CanvasGroup starts at alpha 0.
        var sceneManager = New<SceneManager>(t, s);
        var fader = Build.Go("screenFader", sceneManager.transform);
        fader.SetActive(false);
        sceneManager.canvasGroup = Build.Add<CanvasGroup>(fader);
        sceneManager.canvasGroup.alpha = 0;
        sceneManager.screenFader = Build.Add<CanvasFader>(fader, s["ScreenFader"]);

        var audio = New<AudioManager>(t, s);
        // Each sound config gets its own AudioSource child. Fill runs afterwards, so it only fills
        // whatever is still unset.
        foreach (var sound in audio.configs)
            sound.audioSource = Build.Add<AudioSource>(Build.Go(sound.name, audio.transform));
        Build.Fill(audio);

        Manager<BackendManager>(t, s);
        Manager<GooglePlayPlatformHandler>(t, s);
        Manager<AdMobManager>(t, s);
        Manager<UnityAdManager>(t, s);
        Manager<PurchaseManager>(t, s);
        // The persistent root is activated only after every manager is attached. The entry scene
        // controller is a separate root, activated after it.
        root.SetActive(true);

        var entry = Build.Go("EntryScene");
        Build.Add<EntrySceneControl>(entry);
        entry.SetActive(true);
    }

    /// <summary>
    /// MenuControl gets its layers by hand. The header and popup control are filled with
    /// placeholders and then rearranged by Nest.
    /// </summary>
    public static void BuildMenuCore()
    {
        var s = Build.Settings["MenuCore"];
        var root = Build.Go("MenuCore");
        var t = root.transform;
        Build.Add<Camera>(Build.Go("Camera", t));

        var menu = New<MenuControl>(t, s);
        var loading = Build.Go("loadingLayer", menu.transform);
        loading.SetActive(false);
        menu.loadingLayer = Build.Add<CanvasGroup>(loading);
        // Both layers start inactive, and the loading logo is hidden.
        Build.Add<LoadingControl>(loading, s["LoadingControl"]).logo.gameObject.SetActive(false);
        var change = Build.Go("sceneChangeLayer", menu.transform);
        change.SetActive(false);
        menu.sceneChangeLayer = Build.Add<CanvasGroup>(change);
        menu.screenFader = Build.Add<CanvasFader>(Build.Go("screenFader", menu.transform), s["ScreenFader"]);

        var header = Manager<HeaderControl>(t, s);
        Nest(header, "coinPanel", "coinPanelText");
        Nest(header, "gemPanel", "gemPanelText");
        Nest(header, "xpPanel", "xpPanelText", "currentLevelText");
        // Header panels start transparent, and the separator and bottom line start at scale zero.
        header.coinPanel.alpha = header.gemPanel.alpha = header.xpPanel.alpha = 0;
        header.separator.transform.localScale = header.bottomLine.transform.localScale = Vector3.zero;

        var popups = Build.Go("MainMenuPopupControl", t);
        Build.Add<CanvasFader>(popups, s["PopupFader"]);
        var popup = Build.Add<MainMenuPopupControl>(popups, s["MainMenuPopupControl"]);
        // The level-up reward item placeholder is moved under the prefab root to serve as a
        // template.
        popup.levelupRewardItem.transform.SetParent(Build.PrefabRoot.transform, false);
        Nest(popup, "infoPopupPanel", "infoTitle", "infoContent", "infoOkButton", "infoOkButtonText", "infoCancelButton", "infoCancelButtonText");
        Nest(popup, "levelupPanel", "levelupLevelText", "levelupRewardContent", "levelupOkButton");
        Nest(popup, "nameChangePanel", "nameChangeInput", "nameChangeOkButton", "nameChangeCancelButton");
        Nest(popup, "ratePanel", "rateOkButton", "rateCancelButton");
        Nest(popup, "goToShopPanel", "dontShowShop", "goButton", "cancelButton");
        // Each panel is moved under popupPanel by name and hidden, so panels with the same name
        // would resolve to the first match.
        foreach (var panel in new[] { popup.infoPopupPanel, popup.levelupPanel, popup.nameChangePanel, popup.ratePanel, popup.loggingInPanel, popup.goToShopPanel })
        {
            Nest(popup, "popupPanel", panel.name);
            panel.SetActive(false);
        }
        popup.popupPanel.gameObject.SetActive(false);
        root.SetActive(true);
    }

    /// <summary>
    /// New populates the component from settings. The lists are then replaced with empty ones, so
    /// only the loop's entries end up in them.
    /// </summary>
    public static void BuildMainMenu()
    {
        var s = Build.Settings["MainMenu"];
        var root = Build.Go("MainMenu");
        var main = New<MainMenuControl>(root.transform, s);
        main.pillars = new List<CanvasGroup>();
        main.buttons = new List<GameObject>();
        Build.Fill(main);
        foreach (var button in new[] { main.gameplayButton, main.shopButton, main.leaderboardButton, main.profileButton })
        {
            // One CanvasGroup pillar per button, named by replacing "Button", e.g. gameplayButton
            // becomes gameplayPillar.
            main.pillars.Add(Build.Add<CanvasGroup>(Build.Go(button.name.Replace("Button", "Pillar"), main.transform)));
            main.buttons.Add(button.gameObject);
        }
        Nest(main, "highscorePanel", "highscore");
        Nest(main, "lastscorePanel", "lastscore");
        Nest(main, "shopNotificationPanel", "shopNotificationText");
        main.rewardButtonPanel.SetActive(false);
        main.googleLoginPanel.SetActive(false);
        // The Google login button gets a Button component but no Image.
        Build.OnClick(Build.Add<Button>(Build.Go("googleLoginButton", main.googleLoginPanel.transform)), main, nameof(MainMenuControl.OnGoogleLoginClicked));

        // Populated but not filled: only watchVideoButton is created for it.
        var video = main.rewardButtonPanel.AddComponent<RewardVideoButton>();
        Build.Populate(video, s["RewardVideoButton"]);
        video.button = Build.Go("watchVideoButton", main.rewardButtonPanel.transform);
        Build.OnClick(Build.Add<Button>(video.button), video, nameof(RewardVideoButton.OnWatchVideoButtonClicked));
        root.SetActive(true);
    }

    // A component on its own child object named after its type, with its settings (the key of the same name) but no placeholders yet.
    static T New<T>(Transform parent, JToken settings) where T : Component
    {
        var c = Build.Go(typeof(T).Name, parent).AddComponent<T>();
        Build.Populate(c, settings?[typeof(T).Name]);
        return c;
    }

    static T Manager<T>(Transform parent, JToken settings) where T : Component
    {
        var c = New<T>(parent, settings);
        Build.Fill(c);
        return c;
    }

    // Moves the named placeholders of c under its placeholder named parent.
    static void Nest(Component c, string parent, params string[] children)
    {
        var p = Build.Find<Transform>(c.gameObject, parent);
        foreach (var child in children)
            Build.Find<Transform>(c.gameObject, child).SetParent(p, false);
    }
}
