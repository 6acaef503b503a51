// Scene builders for the Shop, Leaderboard and Profile menu scenes (what their Unity scene files and item prefabs hold).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class ShopScenes
{
    public static void Register()
    {
        // Each name is paired with the method that builds that scene's objects; Scenes.RegisterAll
        // calls Register behind its once-only flag.
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder("Shop", Shop);
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder("Leaderboard", Leaderboard);
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder("Profile", Profile);
    }

    // Adds T, points its reference fields at real objects, then sets inspector values and placeholders as Build.Add does.
    static T Make<T>(GameObject go, JToken settings, Action<T> refs) where T : Component
    {
        var c = go.AddComponent<T>();
        refs(c);
        Populate(c, settings);
        Fill(c);
        return c;
    }

    static Button Btn(string name, Transform parent, UnityEngine.Object target, string method, object argument = null)
    {
        // The Image gives the button a graphic of its own; argument, when given, is passed to
        // method on click, as the tab index is for OnSelectButtonClick.
        var go = Go(name, parent);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        OnClick(b, target, method, argument);
        return b;
    }

    static T Ui<T>(string name, Transform parent) where T : Component => Go(name, parent).AddComponent<T>();

    // Prefabs of a scene live under an inactive holder in it: clones of its active children are active.
    static Transform Holder(GameObject root)
    {
        var holder = Go("prefabs", root.transform);
        holder.SetActive(false);
        return holder.transform;
    }

    /// <summary>
    /// Each builder calls this last, so roots are switched on only after every child, reference and
    /// listener under them is set.
    /// </summary>
    static void Activate(params GameObject[] roots)
    {
        foreach (var root in roots)
            root.SetActive(true);
    }

    static void Shop()
    {
        var s = Settings["Shop"];
        var camera = Go("ShopCamera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1, -6);

        var world = Go("charactersPanel");
        var worldContainer = Go("characterWorldContainer", world.transform);
        var pedestal = Go("pedestal", world.transform);
        pedestal.transform.localPosition = Vector3.down;
        pedestal.AddComponent<BoxCollider>();
        // The pedestal takes the first index GetMaskIndices gives for the tile layer mask, or
        // layer 0 when it gives none, since FirstOrDefault returns 0 on an empty sequence.
        pedestal.layer = LayerMaskUtils.GetMaskIndices(LayerConfiguration.Instance.tileLayer).FirstOrDefault();

        var canvas = Go("ShopCanvas");
        var holder = Holder(canvas);
        // The content control is built first because the tab control's shopControl field must
        // point at it.
        var content = Add<ShopContentControl>(Go("shopContent", canvas.transform), s["content"]);
        var tabs = Make<ShopControl>(canvas, s["tabs"], c => c.shopControl = content);
        string[] names = { "characterButton", "upgradeButton", "currencyButton" };
        // These images and icons are not created here: refs only set shopControl, so they are what
        // Make left in those fields. Index 0 is character, 1 upgrade, 2 currency, the same order
        // as contentElements.
        Image[] images = { tabs.characterButtonImg, tabs.upgradeButtonImg, tabs.currencyButtonImg };
        Image[] icons = { tabs.characterButtonIcon, tabs.upgradeButtonIcon, tabs.currencyButtonIcon };
        for (int i = 0; i < 3; i++)
        {
            images[i].gameObject.name = names[i];
            icons[i].transform.SetParent(images[i].transform, false);
            // Tab 0 starts selected: its background takes selectedColor with a white icon, while
            // tabs 1 and 2 get the inverse, a white background with a selectedColor icon.
            images[i].color = i == 0 ? tabs.selectedColor : Color.white;
            icons[i].color = i == 0 ? Color.white : tabs.selectedColor;
            // Each tab gets its own Button that passes its index i to OnSelectButtonClick.
            OnClick(images[i].gameObject.AddComponent<Button>(), tabs, nameof(ShopControl.OnSelectButtonClick), i);
        }
        Btn("backButton", canvas.transform, tabs, nameof(ShopControl.OnBackButtonClicked));

        var characters = Element<CharacterShopContent>("characterShop", content, s, c =>
        {
            c.charactersPanel = world;
            c.characterWorldContainer = worldContainer.transform;
            c.characterShopItem = CharacterItem(s["characterItem"], holder);
        });
        // nextButton and prevButton are not set in the refs above, so these listeners go on the
        // buttons Make left in those fields.
        OnClick(characters.nextButton, characters, nameof(CharacterShopContent.OnSelectNextItem));
        OnClick(characters.prevButton, characters, nameof(CharacterShopContent.OnSelectPrevItem));
        var upgrades = Element<UpgradeShopContent>("upgradeShop", content, s, c =>
        {
            c.shopItemPrefab = UpgradeItem("upgradeItem", s, holder);
            c.powerUpItemPrefab = UpgradeItem("powerUpItem", s, holder);
            // DestroyImmediate rather than Destroy, which Unity defers to the end of the frame, so
            // the power-up prefab has no chanceText before anything clones it.
            UnityEngine.Object.DestroyImmediate(c.powerUpItemPrefab.chanceText.gameObject);
        });
        var currencies = Element<CurrencyShopContent>("currencyShop", content, s, c =>
        {
            c.shopItemPrefab = Make<CurrencyShopItem>(Go("currencyItem", holder), s["currencyItem"], i =>
            {
                i.canvasGroup = i.gameObject.AddComponent<CanvasGroup>();
                i.buyButton = Btn("buyButton", i.transform, i, nameof(CurrencyShopItem.OnBuyButtonClicked));
                i.itemPrice = Ui<Text>("itemPrice", i.buyButton.transform);
            });
        });
        // The order matches the tab indices 0, 1 and 2 given to OnSelectButtonClick.
        content.contentElements = new List<BaseShopContentElement> { characters, upgrades, currencies };
        Activate(camera, world, canvas);
    }

    static T Element<T>(string name, ShopContentControl content, JToken s, Action<T> refs) where T : BaseShopContentElement
    {
        var go = Go(name, content.transform);
        // Elements start inactive. The CanvasGroup is added before refs runs, so the caller's
        // lambda can already use canvasGroup.
        go.SetActive(false);
        return Make<T>(go, s[name], c =>
        {
            c.canvasGroup = go.AddComponent<CanvasGroup>();
            refs(c);
        });
    }

    /// <summary>
    /// The character prefab has two CanvasGroup panels. buttonPanel holds the buy and select
    /// buttons. lockedPanel holds the unlock text and an unlock button that is wired but kept in no
    /// field.
    /// </summary>
    static CharacterShopItem CharacterItem(JToken s, Transform holder) => Make<CharacterShopItem>(Go("characterShopItem", holder), s, c =>
    {
        c.buttonPanel = Ui<CanvasGroup>("buttonPanel", c.transform);
        c.characterBuyButton = Btn("characterBuyButton", c.buttonPanel.transform, c, nameof(CharacterShopItem.OnCharacterBuyButtonClick));
        c.characterPrice = Ui<Text>("characterPrice", c.characterBuyButton.transform);
        c.characterSelectButton = Btn("characterSelectButton", c.buttonPanel.transform, c, nameof(CharacterShopItem.OnCharacterSelectButtonClick));
        c.lockedPanel = Ui<CanvasGroup>("lockedPanel", c.transform);
        c.unlockLevelText = Ui<Text>("unlockLevelText", c.lockedPanel.transform);
        Btn("unlockButton", c.lockedPanel.transform, c, nameof(CharacterShopItem.OnUnlockButtonPressed));
    });

    /// <summary>
    /// Shared by the upgrade and power-up prefabs: name is both the GameObject name and the
    /// settings key under s.
    /// </summary>
    static UpgradeShopItem UpgradeItem(string name, JToken s, Transform holder) => Make<UpgradeShopItem>(Go(name, holder), s[name], c =>
    {
        c.canvasGroup = c.gameObject.AddComponent<CanvasGroup>();
        c.buyButton = Btn("buyButton", c.transform, c, nameof(UpgradeShopItem.OnUpgradeButtonClicked));
        c.itemPrice = Ui<Text>("itemPrice", c.buyButton.transform);
        Btn("infoButton", c.transform, c, nameof(UpgradeShopItem.OnInfoButtonClicked));
    });

    static void Leaderboard()
    {
        var root = Go("LeaderboardCanvas");
        var holder = Holder(root);
        var podium = Go("podium", root.transform);
        var board = Make<LeaderboardControl>(root, null, c =>
        {
            c.leaderboardElement = Add<LeaderboardElement>(Go("leaderboardElement", holder));
            // Three podium entries under podium, in list order first, second, third.
            c.firstTrheeElement = new[] { "first", "second", "third" }.Select(n => Add<LeaderboardElement>(Go(n, podium.transform))).ToList();
            // Unlike leaderboardElement, which sits in the inactive holder as a prefab, the
            // own-entry element is a live child of the canvas.
            c.ownLeaderboardEntry = Add<LeaderboardElement>(Go("ownLeaderboardEntry", root.transform));
        });
        // These three buttons come from the control's own fields after Make; only the back button
        // is created here.
        OnClick(board.nextButton, board, nameof(LeaderboardControl.OnNextButtonClicked));
        OnClick(board.prevButton, board, nameof(LeaderboardControl.OnPrevButtonClicked));
        OnClick(board.goToMyLeagueButton, board, nameof(LeaderboardControl.OnGoToMyLeagueClicked));
        Btn("backButton", root.transform, board, nameof(LeaderboardControl.OnBackButtonClicked));
        Activate(root);
    }

    static void Profile()
    {
        var s = Settings["Profile"];
        var root = Go("ProfileCanvas");
        var holder = Holder(root);
        var profile = Make<ProfileControl>(root, null, c =>
        {
            // The reward item is made under the holder beside the level item, not inside it, so
            // both stay inactive prefabs.
            c.levelItem = Make<ProgressLevelItem>(Go("levelItem", holder), s["levelItem"], l => l.rewardItem = Add<LevelUpResultItem>(Go("rewardItem", holder)));
            // The field keeps the mute button's Image rather than the Button; the click still
            // calls OnMuteButtonPressed on this control.
            c.autioButtonimg = Btn("muteButton", root.transform, c, nameof(ProfileControl.OnMuteButtonPressed)).GetComponent<Image>();
        });
        Btn("editNameButton", root.transform, profile, nameof(ProfileControl.OnEditNameButtonClicked));
        Btn("backButton", root.transform, profile, nameof(ProfileControl.OnBackButtonClicked));
        Activate(root);
    }
}
