/*
 * Drives the in-game HUD canvas: the score label, a start countdown, the clear-all powerup button,
 * the event strip, a grid-change indicator and the popups shown over play. All popups share one
 * overlay CanvasGroup: ShowPopupPanel activates a panel and fades the overlay in, and ClosePopup
 * fades it out, hides whatever panel currentPopup records, then runs the caller's callback.
 * Buttons wired here are rewired on each show, and a click closes the current popup before its
 * action runs. InitEventContainer subscribes to GameplayEventControl; from then on each gameplay
 * event advances both the event strip and the grid-change countdown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static ZalvovexUtils;

/// <summary>
/// Awake fetches the CanvasFader with GetComponent, so this attribute keeps that component present
/// on the same object.
/// </summary>
[RequireComponent(typeof(CanvasFader))]
public class GameplayCanvasControl : Singleton<GameplayCanvasControl> {

    private const string CLEAR_ALL_POWERUP_ID = "ClearAll";

    [Header("ScorePanel")] 
    public float scoreAnimationTime = 2;
        
    /// <summary>
    /// Non-null while the grid-change indicator is in play; set by OnGridConfigChange and cleared
    /// only when the finishing shrink tween completes.
    /// </summary>
    private BaseGameplayEvent gridChangeEvent;
    /// <summary>
    /// Counts gameplay events after a grid config change: 0 means no event seen yet, then 2, 1 and
    /// back to 0, which finishes the indicator.
    /// </summary>
    private int gridChangeCountDown;

    private CanvasFader canvasFader;
    private GameObject currentPopup;

    /// <summary>
    /// Button positions captured in Start so ShowPauseButtons can reset them after HidePauseButtons
    /// has pushed them 400 units right.
    /// </summary>
    private Vector3 originalCancelPos;
    private Vector3 originalRestartPos;
    private Vector3 originalMenuPos;

    // Event Container
    public GameplayVerticalEventContainer eventContainer;
    
    [Header("GridChange")] 
    public AnimationCurve gridChangeAnimationCurve;
    public float gridChangeAnimationTime;
    public float buyBackPopupAnimationTime = 0.6f;
    public GameObject gridChagneObject;
    public Image gridChangeImage;

    [Header("CountDownPanel")] 
    public GameObject countDownPanel;
    public Text countDownText;
    public Text scoreText;
    
    [Header("Popup")] 
    public Button pauseButton;
    public CanvasGroup popupPanel;
    
    // Pause Commands
    [Header("PausePopup")]
    public AnimationCurve buttonAnimationCurve;
    public GameObject pausePanel;
    public Button closeButton;
    public Button restartButton;
    public Button mainMenuButton;
    
    // BuyBack Commands
    [Header("BuyBackPopup")]
    public AnimationCurve buyBackAnimationCurve;
    public GameObject buyBackPanel;
    public Text gemText;
    public Button continueButton;
    public Button buyBackButton;
    public Button buyBackVideoButton;
    
    // Result Commands
    [Header("ResultPopup")]
    public ResultPopupControl resultPanel;
    
    [Header("PowerupPopup")]
    public GameObject clearAllPowerupButton;
    
    // Gem Commands
    [Header("GemBuyPopup")] 
    public GameplayShopPopup gameplayShopPopup;

    [Header("NoMoreMoves")] 
    public GameObject noMoreMovesPanel;
    public Button noMoreMovesKeepTrying;
    public Button noMoreMovesContinue;
    public Toggle noMoreToggle;

    private void Awake() {
        canvasFader = GetComponent<CanvasFader>();
        // Seeds the label with the current score because RefreshScore parses this text as the
        // start value of its count-up.
        scoreText.text = Singleton<GameplayControl>.Instance.score.ToString();

        pauseButton.onClick.AddListener(OnPauseButtonClicked);
        gameplayShopPopup.PreInitialize();
        
        // Sets the clear-all button's visibility once at startup; it is refreshed again only after
        // a successful use.
        UpdatePowerupPanel();
    }

    private void Start() {
        originalCancelPos = closeButton.transform.position;
        originalRestartPos = restartButton.transform.position;
        originalMenuPos = mainMenuButton.transform.position;
    }

    public void StartCountDown(Action callback) {
        countDownPanel.SetActive(true);
        // With 3 steps and a 1.5 s lead-in, the callback fires about 4.5 real seconds later: 1.5 s
        // wait, then one second each for "3", "2" and "1".
        StartCoroutine(CountDown(3, 1.5f, callback));
    }
    
    /// <summary>
    /// Recursive coroutine: each call shows one number and starts a new call with second - 1 and no
    /// lead-in delay; at zero it hides the panel and invokes the callback. Realtime waits keep it
    /// running while timeScale is zero.
    /// </summary>
    private IEnumerator CountDown(int second, float delay, Action callback) {
        yield return new WaitForSecondsRealtime(delay);

        if (second == 0) {
            countDownText.text = string.Empty;
            countDownPanel.SetActive(false);
            callback();

            yield break;
        }

        // Scale is reset before each number so every digit grows from 1 to 2.5 rather than from
        // the previous digit's final size.
        countDownText.gameObject.transform.localScale = Vector3.one;
        countDownText.text = second.ToString();
        LeanTween.scale(countDownText.gameObject, Vector3.one * 2.5f, 1).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(1f);
        
        StartCoroutine(CountDown(second - 1, 0, callback));
    }

    #region Powerups

    private void UpdatePowerupPanel() {
        // With a loaded profile the button shows only while the player owns at least one clear-all
        // powerup; otherwise visibility follows the debug flag.
        if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null) {
            var clearAllPowerupCount = BackendManager.Instance.profileManager.playerProfile.GetPowerupCount(CLEAR_ALL_POWERUP_ID);

            if (clearAllPowerupCount == 0) {
                clearAllPowerupButton.SetActive(false);
            }
            else {
                clearAllPowerupButton.SetActive(true);
            }
        }
        else {
            clearAllPowerupButton.SetActive(Singleton<GameplayControl>.Instance.debugMode);
        }
    }

    #endregion

    #region Event Container

    public void InitEventContainer() {
        // Existing events are added by a coroutine so their entry animations are staggered, while
        // new events arrive through the subscriptions below.
        StartCoroutine(StartDelayedEventContainerInit());
        
        Singleton<GameplayEventControl>.Instance.OnGameplayEventChanged += OnGameplayEventChanged;
        Singleton<GameplayEventControl>.Instance.OnGridConfigChange += OnGridConfigChange;
    }
    
    private IEnumerator StartDelayedEventContainerInit() {
        // Waits one frame before adding items, so the container's layout exists when
        // CalculateItemPosition reads its rect.
        yield return null;
        
        foreach (var eventData in Singleton<GameplayEventControl>.Instance.gameplayEvents) {
            eventContainer.AddItem(eventData);
            // Spacing each add by 0.2 real seconds makes the icons slide in one after another.
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }
    
    #endregion

    #region Commands
    
    public void OnClearAllPowerupButtonClicked() {
        Singleton<AudioManager>.Instance.PlaySound("click");

        if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null) {
            // The board is cleared only when UsePowerup returns true; the panel is then refreshed
            // so the button hides once the count reaches zero.
            if (BackendManager.Instance.playerProfile.UsePowerup(CLEAR_ALL_POWERUP_ID)) {
                Singleton<GridControl>.Instance.ClearAllBlock();
                UpdatePowerupPanel();
            }
        }
        else if (Singleton<GameplayControl>.Instance.debugMode) {
           Singleton<GridControl>.Instance.ClearAllBlock();
        }
    }
    
    private void OnPauseButtonClicked() {
        Singleton<AudioManager>.Instance.PlaySound("click");
        
        Singleton<GameplayControl>.Instance.PauseGame();
    }

    private void OnGameplayEventChanged(BaseGameplayEvent gameplayEvent) {
        eventContainer.AddItem(gameplayEvent);
        eventContainer.SelectNextEventItem();

        // Trace after a grid config change: the first event sets the countdown from 0 to 2 without
        // animating, the second drops it to 1 and spins the indicator, the third drops it to 0 and
        // shrinks it away.
        if (gridChangeEvent != null) {
            if (gridChangeCountDown <= 0) {
                gridChangeCountDown = 2;                
            }
            else {
                gridChangeCountDown--;

                if (gridChangeCountDown <= 0) {
                    FinishGridChange();
                }
                else {
                    ChangeGridChange();
                }
            }
        }
    }
    
    private void OnGridConfigChange(BaseGameplayEvent gameplayEvent) {
        gridChangeEvent = gameplayEvent;
        // Resetting to 0 makes the next gameplay event start a fresh three-event cycle even if an
        // earlier one was still running.
        gridChangeCountDown = 0;
        
        StartGridChange();

        var gridConfig = Singleton<GridControl>.Instance.nextGridConfig;
        // The indicator is tinted with the upcoming grid's right pillar color, or white when no
        // next config is set.
        if (gridConfig != null) {
            gridChangeImage.color = gridConfig.pillarRightColor1;
        }
        else {
            gridChangeImage.color = Color.white;
        }
    }

    public void RefreshScore(int score) {
        // Cancels both the running count and the running pulse on the label, so an earlier tween
        // cannot keep writing an older value.
        LeanTween.cancel(scoreText.gameObject);
        
        // Counts from the number currently displayed, so the label text must always hold a plain
        // integer. CeilToInt rounds up, which lands exactly on the target once the tween ends.
        LeanTween.value(scoreText.gameObject, int.Parse(scoreText.text), score, scoreAnimationTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((val) => {
            scoreText.text = Mathf.CeilToInt(val).ToString();
        });

        // Pulses the label: it grows to 1.2x over the first half of scoreAnimationTime, then
        // shrinks back to 1x over the second half.
        LeanTween.scale(scoreText.gameObject, Vector3.one * 1.2f, scoreAnimationTime / 2f)
            .setEase(LeanTweenType.easeInCubic)
            .setOnComplete(() => {
                LeanTween.scale(scoreText.gameObject, Vector3.one, scoreAnimationTime / 2f).setEase(LeanTweenType.easeOutCubic);
            });
    }

    private void StartGridChange() {
        gridChagneObject.SetActive(true);
        // The indicator scales to 0.9 from whatever scale it already has; FinishGridChange leaves
        // it at zero, so a new cycle grows it from nothing.
        LeanTween.scale(gridChagneObject, Vector3.one * 0.9f, gridChangeAnimationTime)
            .setEase(gridChangeAnimationCurve)
            .setIgnoreTimeScale(true);
    }
    
    private void FinishGridChange() {
        LeanTween.scale(gridChagneObject, Vector3.zero, gridChangeAnimationTime)
            .setEase(gridChangeAnimationCurve)
            .setIgnoreTimeScale(true)
            .setOnComplete(() => {
                // Deactivation and clearing gridChangeEvent wait for the shrink to finish, so
                // gameplay events arriving during the shrink still see a non-null gridChangeEvent.
                gridChagneObject.SetActive(false);
                gridChangeEvent = null;
            });
    }

    private void ChangeGridChange() {
        // Each step adds 45 degrees around Z to the current angle and grows the current scale by
        // 10 percent, so repeated steps compound.
        var targetRotation = gridChagneObject.transform.eulerAngles + Vector3.forward * 45;
              
        LeanTween.scale(gridChagneObject, gridChagneObject.transform.localScale * 1.1f, gridChangeAnimationTime).setEase(gridChangeAnimationCurve)
            .setIgnoreTimeScale(true);
        LeanTween.rotate(gridChagneObject, targetRotation, gridChangeAnimationTime)
            .setEase(gridChangeAnimationCurve)
            .setIgnoreTimeScale(true);
    }

    // Pause Commands

    public void ShowPausePopup(Action closeCallback, Action restartCallback, Action quitCallback) {
        // Only Close waits for the button slide-out before the popup fades and its callback runs;
        // the other buttons start fading right away.
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() => {
            Singleton<AudioManager>.Instance.PlaySound("click");
            StartCoroutine(HidePauseButtons(() => ClosePopup(closeCallback)));
        });
        // Restart and main menu close the popup immediately, while the buttons are still on
        // screen.
        AddPopupButtonListener(restartButton, restartCallback);
        AddPopupButtonListener(mainMenuButton, quitCallback);

        // The slide-in runs alongside the overlay fade-in instead of before it.
        StartCoroutine(ShowPauseButtons());
        
        ShowPopupPanel(pausePanel);
    }

    // NoMoreMoves Commands

    public void ShowNoMoreMovesPopup(Action keepTryingCallback, Action continueCallback) {
        AddPopupButtonListener(noMoreMovesKeepTrying, keepTryingCallback);
        AddPopupButtonListener(noMoreMovesContinue, continueCallback);
        
        // Starts at zero scale so the panel pops in along buyBackAnimationCurve on each show.
        noMoreMovesPanel.transform.localScale = Vector3.zero;
        
        LeanTween.cancel(noMoreMovesPanel);
        LeanTween.scale(noMoreMovesPanel, Vector3.one, buyBackPopupAnimationTime)
            .setEase(buyBackAnimationCurve)
            .setIgnoreTimeScale(true);
        
        ShowPopupPanel(noMoreMovesPanel);
    }
    
    // BuyBack Commands

    public void ShowBuyBackPanel(Action buyCallback) {
        // Continue closes this popup first; the result popup is requested only after the fade-out
        // has completed.
        AddPopupButtonListener(continueButton, () => ShowResultPopup());
        AddPopupButtonListener(buyBackButton, buyCallback);
        AddPopupButtonListener(buyBackVideoButton, () => {} );

        if (BackendManager.Instance != null && BackendManager.Instance.playerProfile != null) {
            // Shows the diamond balance when a profile is loaded, and "?" when it is not.
            gemText.text = "YOU HAVE " + BackendManager.Instance.playerProfile.diamonds;
        }
        else {
            gemText.text = "?";
        }

        buyBackPanel.transform.localScale = Vector3.zero;

        LeanTween.cancel(buyBackPanel);
        LeanTween.scale(buyBackPanel, Vector3.one, buyBackPopupAnimationTime)
            .setEase(buyBackAnimationCurve)
            .setIgnoreTimeScale(true);
        
        ShowPopupPanel(buyBackPanel);
    }

    // Result Commands

    public void ShowResultPopup() {
        // The result panel appears only when GameplayControl invokes this callback, so it is shown
        // after any ad check has finished.
        Singleton<GameplayControl>.Instance.CheckGameplayAdAvailable(() => {
            ShowPopupPanel(resultPanel.gameObject);
            resultPanel.ShowPopup();
        });
    }

    // Currency

    public void ShowCurrencyPopup(Action successCallback, Action cancelCallback) {
        gameplayShopPopup.Initialize(successCallback, cancelCallback);
        
        // The shop popup scales to 1x from whatever scale it already has; its start scale is not
        // reset here.
        LeanTween.scale(gameplayShopPopup.gameObject, Vector3.one, buyBackPopupAnimationTime)
            .setEase(buyBackAnimationCurve)
            .setIgnoreTimeScale(true);
        
        ShowPopupPanel(gameplayShopPopup.gameObject);
    }

    public void HideCurrencyPopup(Action callback) {
        // Closes only when the shop is the popup being shown; otherwise the callback is not
        // invoked at all.
        if (currentPopup == gameplayShopPopup.gameObject) {
            ClosePopup(callback);
        }
    }

    #endregion
    
    #region Popup Animation Commands
    
    private IEnumerator ShowPauseButtons() {
        // Each button is put back at its recorded position, read as the target x, then offset 300
        // units right so it can slide back in.
        closeButton.gameObject.transform.position = originalCancelPos;
        
        var closeTargetPos = closeButton.gameObject.transform.position.x;
        closeButton.gameObject.transform.position += Vector3.right * 300;
        
        restartButton.gameObject.transform.position = originalRestartPos;

        var restartTargetPos = restartButton.gameObject.transform.position.x;
        restartButton.gameObject.transform.position += Vector3.right * 300;
        
        mainMenuButton.gameObject.transform.position = originalMenuPos;
        
        var menuTargetPos = mainMenuButton.gameObject.transform.position.x;
        mainMenuButton.gameObject.transform.position += Vector3.right * 300;

        LeanTween.cancel(closeButton.gameObject);
        LeanTween.moveX(closeButton.gameObject, closeTargetPos, 0.5f).setEase(buttonAnimationCurve).setIgnoreTimeScale(true);
        
        // A 0.1 s realtime gap between buttons staggers the slide-in: close, then restart, then
        // main menu.
        yield return new WaitForSecondsRealtime(0.1f);

        LeanTween.cancel(restartButton.gameObject);
        LeanTween.moveX(restartButton.gameObject, restartTargetPos, 0.5f).setEase(buttonAnimationCurve).setIgnoreTimeScale(true);
        
        yield return new WaitForSecondsRealtime(0.1f);

        LeanTween.cancel(mainMenuButton.gameObject);
        LeanTween.moveX(mainMenuButton.gameObject, menuTargetPos, 0.5f).setEase(buttonAnimationCurve).setIgnoreTimeScale(true);
    }
    
    private IEnumerator HidePauseButtons(Action callback) {
        LeanTween.cancel(closeButton.gameObject);
        // Each button slides 400 units right from its current x over one second, with the three
        // starts 0.1 s apart.
        LeanTween.moveX(closeButton.gameObject, closeButton.gameObject.transform.position.x + 400,  1f).setEase(buttonAnimationCurve).setIgnoreTimeScale(true);
        
        yield return new WaitForSecondsRealtime(0.1f);

        LeanTween.cancel(restartButton.gameObject);
        LeanTween.moveX(restartButton.gameObject, restartButton.gameObject.transform.position.x + 400,  1f).setEase(buttonAnimationCurve).setIgnoreTimeScale(true);
        
        yield return new WaitForSecondsRealtime(0.1f);

        LeanTween.cancel(mainMenuButton.gameObject);
        LeanTween.moveX(mainMenuButton.gameObject, mainMenuButton.gameObject.transform.position.x + 400,  1f).setEase(buttonAnimationCurve).setIgnoreTimeScale(true);
        
        // The callback runs about 1 s after the first slide starts, while the main menu button's
        // slide still has about 0.2 s left.
        yield return new WaitForSecondsRealtime(0.8f);
        
        if (callback != null) {
            callback.Invoke();
        }
    }
    
    // Popup Commands
    
    private void ShowPopupPanel(GameObject panel) {
        panel.SetActive(true);
        popupPanel.gameObject.SetActive(true);
        
        // currentPopup is overwritten without hiding the previous panel, so showing a second popup
        // leaves the first one active.
        canvasFader.Fade(popupPanel, CanvasFader.FadeDirection.FadeIn);
        
        currentPopup = panel;
    }

    private void ClosePopup(Action callback) {
        if (currentPopup != null) {
            // currentPopup is read only when the fade-out completes, so cleanup hides whichever
            // panel is current at that moment.
            canvasFader.Fade(popupPanel, CanvasFader.FadeDirection.FadeOut, () => {
                currentPopup.SetActive(false);
                popupPanel.gameObject.SetActive(false);
                currentPopup = null;

                if (callback != null) {
                    callback.Invoke();
                }
            });
        }
        else {
            // With no popup open, the callback runs right away and no fade happens.
            if (callback != null) {
                callback();
            }
        }
    }

    private void AddPopupButtonListener(Button button, Action callback) {
        // The same buttons are wired again on every show; clearing listeners first stops earlier
        // callbacks from stacking and firing again.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            Singleton<AudioManager>.Instance.PlaySound("click");
            
            ClosePopup(callback);
        });
    }
    
    #endregion
}
