/*
 * Runs the main menu. Start lays out the scores, the shop badge and the reward panel, then a
 * coroutine animates the pillars and buttons in pairs, slides in the reward and platform login
 * panels, may show one popup, and only then wires up the button clicks. Each button opens a menu
 * item or scene; the leaderboard is refused when offline, and gameplay goes to the tutorial until
 * it is finished. A static flag set by the gameplay button carries over to the next menu start,
 * where it allows the shop popup. BuyableUpgrades counts affordable next levels and feeds both the
 * badge and that popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuControl : ZalvovexUtils.Singleton<MainMenuControl>
{
    public float animationTime;

    public AnimationCurve animationCurve;

    public List<CanvasGroup> pillars;
    public List<GameObject> buttons;

    public Button gameplayButton;
    public Button shopButton;
    public Button leaderboardButton;
    public Button profileButton;

    public CanvasGroup highscorePanel;
    public CanvasGroup lastscorePanel;
    public GameObject rewardButtonPanel;
    public Text highscore;
    public Text lastscore;
    public GameObject shopNotificationPanel;
    public Text shopNotificationText;
    public GameObject googleLoginPanel;

    /// <summary>
    /// Static, so it outlives this instance and is still set when the menu starts again after a
    /// gameplay run; it is cleared only when the shop popup is actually shown.
    /// </summary>
    private static bool showShopPopup = false;

    private Vector3 originalRewardButtonPos;

    private void Start()
    {
        // UpdateLayout must run first: it records the reward panel's position and moves it
        // off-screen before the coroutine slides it back.
        UpdateLayout();
        StartCoroutine(StartAnimation());
    }


    IEnumerator StartAnimation()
    {
        // Pillar i and button i animate as a pair 0.05 real seconds apart, with another 0.05
        // before the next pair, so with four pillars the last button starts at 0.35 seconds.
        // buttons must hold at least as many items as pillars.
        for (int i = 0; i < pillars.Count; i++)
        {
            // Copying into a local gives each update closure its own pillar, while the loop index
            // is shared across iterations.
            var currentPillar = pillars[i];
            Vector3 originalPosition = currentPillar.transform.position;
            currentPillar.alpha = 0;
            currentPillar.transform.position += Vector3.down * 50;

            LeanTween.value(currentPillar.gameObject, 0f, 1f, animationTime)
                .setEase(LeanTweenType.easeOutSine)
                .setOnUpdate((float val) =>
                {
                    currentPillar.alpha = val;
                })
                .setIgnoreTimeScale(true);

            LeanTween.move(currentPillar.gameObject, originalPosition, animationTime)
                .setEase(animationCurve)
                .setIgnoreTimeScale(true);

            yield return new WaitForSecondsRealtime(0.05f);

            var currentButton = buttons[i];
            var originalButtonPosition = currentButton.transform.position;
            currentButton.transform.localScale = Vector3.zero;
            currentButton.transform.position += Vector3.down * 20;

            LeanTween.scale(currentButton, Vector3.one, animationTime)
                .setEase(LeanTweenType.easeOutSine)
                .setIgnoreTimeScale(true);

            LeanTween.move(currentButton, originalButtonPosition, animationTime)
                .setEase(animationCurve)
                .setIgnoreTimeScale(true);

            yield return new WaitForSecondsRealtime(0.05f);
        }

        // This runs only after every pair has started, so the reward panel slides in last from 500
        // units to the right.
        rewardButtonPanel.SetActive(true);
        LeanTween.move(rewardButtonPanel, originalRewardButtonPos, animationTime)
                .setEase(LeanTweenType.easeOutSine)
                .setIgnoreTimeScale(true);

        // The login panel appears only when the platform reports no sign-in, sliding in from 500
        // units to the left.
        if (!GooglePlayPlatformHandler.Instance.isAuthenticated)
        {
            googleLoginPanel.SetActive(true);
            var originalGooglePos = googleLoginPanel.transform.position;
            //we start off the screen
            googleLoginPanel.transform.position += Vector3.left * 500;
            LeanTween.move(googleLoginPanel, originalGooglePos, animationTime)
                .setEase(LeanTweenType.easeOutSine)
                .setIgnoreTimeScale(true);
        }

        // The level-up popup takes precedence; when it shows, the shop popup waits and
        // showShopPopup stays set for a later start.
        if (BackendManager.Instance.playerProfile != null &&
            BackendManager.Instance.playerProfile.showLevelUpPopupOnStart)
        {
            MainMenuPopupControl.Instance.ShowLevelupPopup(() =>
            {
                BackendManager.Instance.playerProfile.ResetShowLevelupPopup();
            });
        }
        else if (showShopPopup && BackendManager.Instance.playerProfile != null &&
            !BackendManager.Instance.playerProfile.disableShopPopup)
        {
            var buyableCount = BuyableUpgrades();
            // Needs at least one affordable item and more than 160 coins; with 150 coins the popup
            // never opens, even if an item is buyable.
            if (buyableCount > 0 &&
                BackendManager.Instance.playerProfile.coins > 160)
            {
                showShopPopup = false;
                // The first callback also opens the shop; both callbacks disable future shop
                // popups when the box is checked.
                MainMenuPopupControl.Instance.ShowShopPopup((isChecked) =>
                {
                    if (isChecked)
                    {
                        BackendManager.Instance.playerProfile.DisableShopPopup();
                    }
                    MenuControl.Instance.LoadMenuItem(SceneManager.Scenes.Shop);
                }
                , (isChecked) =>
                {
                    if (isChecked)
                    {
                        BackendManager.Instance.playerProfile.DisableShopPopup();
                    }
                });
            }
        }

        // Registered last, so the buttons don't react before the intro and popup logic has run.
        RegisterEventHandlers();
    }

    private void UpdateLayout()
    {
        // The highscore panel shows only when logged in, while the last-score panel always fades
        // in and shows "0" without a profile.
        highscorePanel.gameObject.SetActive(BackendManager.Instance.IsLoggedIn);
        lastscore.text = BackendManager.Instance.playerProfile == null
            ? "0"
            : BackendManager.Instance.playerProfile.lastScore.ToString();

        originalRewardButtonPos = rewardButtonPanel.transform.position;
        rewardButtonPanel.transform.position += Vector3.right * 500;

        var buyableUpgrades = BuyableUpgrades();
        // The badge shows how many items are affordable and is hidden at zero.
        if (buyableUpgrades > 0)
        {
            shopNotificationPanel.SetActive(true);
            shopNotificationText.text = buyableUpgrades.ToString();
        }
        else
        {
            shopNotificationPanel.SetActive(false);
        }

        if (BackendManager.Instance.IsLoggedIn)
        {
            highscore.text = BackendManager.Instance.leaderboardManager == null || BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData == null
                ? "0" : BackendManager.Instance.leaderboardManager.currentPlayerLeaderboardData.Score.ToString();

            //startAnimation
            LeanTween.value(highscorePanel.gameObject, 0f, 1f, animationTime)
                .setEase(LeanTweenType.easeOutSine)
                .setOnUpdate((float val) =>
                {
                    highscorePanel.alpha = val;
                }).setIgnoreTimeScale(true);
        }

        LeanTween.value(lastscorePanel.gameObject, 0f, 1f, animationTime)
                .setEase(LeanTweenType.easeOutSine)
                .setOnUpdate((float val) =>
                {
                    lastscorePanel.alpha = val;
                }).setIgnoreTimeScale(true);
    }

    private void RegisterEventHandlers()
    {
        gameplayButton.onClick.AddListener(OnGameplayButtonClicked);
        shopButton.onClick.AddListener(OnShopButtonClicked);
        leaderboardButton.onClick.AddListener(OnLeaderboardButtonClicked);
        profileButton.onClick.AddListener(OnProfileButtonClicked);
    }

    private void RemoveEventHandlers()
    {
        gameplayButton.onClick.RemoveAllListeners();
        shopButton.onClick.RemoveAllListeners();
        leaderboardButton.onClick.RemoveAllListeners();
        profileButton.onClick.RemoveAllListeners();
    }

    private void OnProfileButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        MenuControl.Instance.LoadMenuItem(SceneManager.Scenes.Profile);
    }

    private void OnGameplayButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        // Set on every play press, so the shop popup is considered on the next return to the menu.
        showShopPopup = true;
        // Without a profile, or before the tutorial is finished, the tutorial scene loads instead.
        if (BackendManager.Instance.playerProfile != null && BackendManager.Instance.playerProfile.tutorialFinished)
            SceneManager.Instance.LoadScene(SceneManager.Scenes.Gameplay, null, true, true);
        else
            SceneManager.Instance.LoadScene(SceneManager.Scenes.Tutorial, null, true, true);
    }

    public void OnGoogleLoginClicked()
    {
        MainMenuPopupControl.Instance.ShowPlatformLoginPopup();
        // On success, the login panel stays only if the platform still reports no sign-in, and the
        // header recounts any changed totals. On failure, the waiting popup closes and an error
        // popup shows.
        BackendManager.Instance.LoginWithPlatform((string userId) =>
        {
            googleLoginPanel.SetActive(!GooglePlayPlatformHandler.Instance.isAuthenticated);
            HeaderControl.Instance.UpdateHeaderValues();
            MainMenuPopupControl.Instance.HidePlatformLoginPopup();
        }, (string error) =>
        {
            MainMenuPopupControl.Instance.HidePlatformLoginPopup();
            MainMenuPopupControl.Instance.ShowInfoPopup("ERROR", "Something went wrong, please try again later!", "OK", string.Empty, () => { });
        });
    }

    private void OnShopButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        MenuControl.Instance.LoadMenuItem(SceneManager.Scenes.Shop);
    }

    private void OnLeaderboardButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");
        // Offline players get an info popup and stay on the menu.
        if (!BackendManager.Instance.IsLoggedIn)
        {
            MainMenuPopupControl.Instance.ShowInfoPopup("Leaderboard", "This is a feature not available!\nPlease check your internet connection", "OK", string.Empty, () => { });
            return;
        }
        MenuControl.Instance.LoadMenuItem(SceneManager.Scenes.Leaderboard);
    }

    /// <summary>
    /// amount of upgrades that we can buy
    /// </summary>
    public int BuyableUpgrades()
    {
        // With no backend or profile nothing counts as buyable, so the badge hides and the shop
        // popup is skipped.
        if (BackendManager.Instance == null || BackendManager.Instance.playerProfile == null)
        {
            return 0;
        }

        int upgradeCount = 0;
        var currentCoin = BackendManager.Instance.playerProfile.coins;

        // Each upgrade below MaxLevel counts when its next level's price fits the coins. With 300
        // coins, an upgrade at level 2 whose level-3 price is 250 counts, and one priced 350
        // doesn't.
        foreach (var upgrade in CatalogItemConfiguration.Instance.upgradeItemConfigs)
        {
            var currentLevel = BackendManager.Instance.playerProfile.GetUpgradeItemLevel(upgrade.ItemId);
            if (currentLevel == upgrade.MaxLevel)
            {
                //already maxed out
                continue;
            }
            var price = upgrade.GetItemPriceByLevel(currentLevel + 1);
            if (currentCoin >= price) upgradeCount++;
        }

        // Powerups are counted the same way, using the owned count as the level.
        foreach (var powerup in CatalogItemConfiguration.Instance.powerupConfigs)
        {
            var count = BackendManager.Instance.playerProfile.GetPowerupCount(powerup.ItemId);
            if (count == powerup.MaxLevel)
            {
                //already maxed out
                continue;
            }
            var price = powerup.GetItemPriceByLevel(count + 1);
            if (currentCoin >= price) upgradeCount++;
        }

        return upgradeCount;
    }
}
