/*
 * Drives the tutorial overlay: a shared text panel whose contents each Show* state method sets, a
 * looping finger demo of a swipe, an animated score label, the event list and a grid-change
 * indicator. ShowPanel fades the content group in and records it as currentPanel. The continue and
 * skip buttons call HidePanel, which fades it out, hides the event and powerup panels, then calls
 * TutorialControl's NextTutorial or QuitGame. After InitEventContainer, every gameplay event from
 * GameplayEventControl is added to the list and also advances an active grid change, and a grid
 * config change starts the indicator. The buttons stay disabled while a panel fades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ZalvovexUtils;
using UnityEngine;
using UnityEngine.UI;

public class TutorialCanvas : ZalvovexUtils.Singleton<TutorialCanvas>
{
    /// <summary>
    /// Set while a grid change is shown, from OnGridConfigChange until the scale-out in
    /// FinishGridChange completes.
    /// </summary>
    private BaseGameplayEvent gridChangeEvent;
    /// <summary>
    /// Events left before the indicator closes. 0 right after a grid change means it is not yet
    /// counting.
    /// </summary>
    private int gridChangeCountDown;

    private CanvasFader canvasFader;
    private CanvasGroup currentPanel;

    public GameplayVerticalEventContainer eventContainer;

    [Header("GridChange")]
    public AnimationCurve gridChangeAnimationCurve;
    public float gridChangeAnimationTime;
    public GameObject gridChagneObject;
    public Image gridChangeImage;

    public Text scoreText;

    [Header("PowerupPopup")]
    public GameObject clearAllPowerupButton;

    [Header("TutorialPanel")]
    public CanvasGroup content;
    public GameObject background;
    public GameObject tapToContinue;
    public Text topText;
    public Text bottomText;
    public Button continueButton;
    public Button cancelButton;

    [Header("TutorialMovePanel")]
    public CanvasGroup finger;
    public Image fingerLine;
    public Transform fromFingerPosition;
    public Transform toFingerPosition;

    [Header("EventPanel")]
    public GameObject eventPanel;

    public GameObject powerPanel;

    [Header("ScorePanel")]
    public float scoreAnimationTime = 2;

    private void Awake()
    {
        canvasFader = GetComponent<CanvasFader>();
        // Seeds the label from TutorialControl because RefreshScore parses this text as its start
        // value, so it must stay a plain integer.
        scoreText.text = Singleton<TutorialControl>.Instance.score.ToString();

        continueButton.onClick.AddListener(OnCloseButtonClicked);
        cancelButton.onClick.AddListener(OnSkipButtonClicked);
    }

    #region EventSystem

    public void InitEventContainer()
    {
        StartCoroutine(StartDelayedEventContainerInit());
        Singleton<GameplayEventControl>.Instance.OnGameplayEventChanged += OnGameplayEventChanged;
        Singleton<GameplayEventControl>.Instance.OnGridConfigChange += OnGridConfigChange;
    }

    private IEnumerator StartDelayedEventContainerInit()
    {
        // Waits one frame, then adds the queued events 0.2 s (realtime) apart. Three events appear
        // at the next frame, then +0.2 s and +0.4 s.
        yield return null;

        foreach (var eventData in Singleton<GameplayEventControl>.Instance.gameplayEvents)
        {
            eventContainer.AddItem(eventData);
            yield return new WaitForSecondsRealtime(0.2f);
        }
    }

    #endregion EventSystem

    public void RefreshScore(int score)
    {
        // Cancels both the count and the scale pulse, so a new call counts from the number
        // currently shown and pulses from the current scale.
        LeanTween.cancel(scoreText.gameObject);
        LeanTween.value(scoreText.gameObject, int.Parse(scoreText.text), score, scoreAnimationTime).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) => {
            // Rounding up means that counting from 10 to 20 already shows 20 when val is 19.1.
            scoreText.text = Mathf.CeilToInt(val).ToString();
        });

        // The scale rises to 1.2 over half the time and returns over the other half, ending with
        // the count. Unlike the other tweens here, these run on scaled time.
        LeanTween.scale(scoreText.gameObject, Vector3.one * 1.2f, scoreAnimationTime / 2).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
        {
            LeanTween.scale(scoreText.gameObject, Vector3.one, scoreAnimationTime / 2).setEase(LeanTweenType.easeOutCubic);
        });
    }

    #region StateFunctions

    public void ShowEventSystem()
    {
        eventPanel.SetActive(true);

        bottomText.gameObject.SetActive(false);
        topText.gameObject.SetActive(true);
        // Each state shows either topText or bottomText and sets its message before fading the
        // shared panel in.
        topText.text = "The top left corner is the event list where you can see the next three colors you have to place.";

        ShowPanel(content);
    }

    public void ShowPowerup()
    {
        clearAllPowerupButton.SetActive(true);

        powerPanel.SetActive(true);

        topText.gameObject.SetActive(false);
        bottomText.gameObject.SetActive(true);
        bottomText.text = "The 'Clear All' powerup - If you are in trouble just press and all colored block will be erased. You can buy this in the shop.";

        ShowPanel(content);
    }

    public void ShowMoveTutorial()
    {
        background.gameObject.SetActive(false);

        bottomText.gameObject.SetActive(false);
        tapToContinue.gameObject.SetActive(false);

        topText.gameObject.SetActive(true);
        topText.text = "Swipe diagonally and the ball will move in that direction. Match happens when all blocks in the row or column having the same color.";

        // Runs after ShowPanel re-enables the buttons, so only skip stays usable during the swipe
        // demo. Leaving this state needs HidePanel, which is public.
        ShowPanel(content, () => {
            continueButton.interactable = false;
        });

        StartCoroutine(StartMoveFinger());
    }

    /// <summary>
    /// Each cycle lasts 1.2 s: a 0.3 s fade-in, the line fill and 1 s move starting at 0.2 s, a 0.3
    /// s fade-out at 0.9 s, and a reset at 1.2 s, exactly when the move ends.
    /// </summary>
    private IEnumerator StartMoveFinger()
    {
        fingerLine.fillAmount = 0;
        LeanTween.value(finger.gameObject, 0, 1, 0.3f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            finger.alpha = val;
            var color = fingerLine.color;
            color.a = val;
            fingerLine.color = color;
        });

        yield return new WaitForSecondsRealtime(0.2f);
        LeanTween.value(finger.gameObject, 0, 1, 1).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            fingerLine.fillAmount = val;
        });
        LeanTween.move(finger.gameObject, toFingerPosition.position, 1).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.7f);
        LeanTween.value(finger.gameObject, 1, 0, 0.3f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            finger.alpha = val;
            var color = fingerLine.color;
            color.a = val;
            fingerLine.color = color;
        });

        yield return new WaitForSecondsRealtime(0.3f);
        fingerLine.fillAmount = 0;
        finger.gameObject.transform.position = fromFingerPosition.position;
        // Restarts as a fresh coroutine, so the loop runs until StopAllCoroutines in HidePanel
        // ends it.
        StartCoroutine(StartMoveFinger());
    }

    public void ShowMapChangeTutorial()
    {
        background.gameObject.SetActive(true);
        bottomText.gameObject.SetActive(false);
        tapToContinue.gameObject.SetActive(true);

        // Hides the finger and line left from the move tutorial, since the loop's last tweens may
        // have left them visible.
        fingerLine.gameObject.SetActive(false);
        finger.gameObject.SetActive(false);

        topText.gameObject.SetActive(true);
        topText.text = "If you reach a certain score the level will change.\n\nCollect 100 points.";

        ShowPanel(content);
    }

    public void ShowFinishTutorial()
    {
        background.gameObject.SetActive(true);
        bottomText.gameObject.SetActive(false);
        finger.gameObject.SetActive(false);
        tapToContinue.gameObject.SetActive(true);

        topText.gameObject.SetActive(true);
        topText.text = "Congratulations you successfully completed the tutorial.";

        ShowPanel(content);
    }

    #endregion StateFunctions

    #region GameplayEvents

    /// <summary>
    /// A grid change lasts three events after it starts. The first arms the count at 2, the second
    /// drops it to 1 and turns the indicator, and the third drops it to 0 and closes it. An event
    /// during the closing scale-out finds the count at 0 with gridChangeEvent still set, and
    /// re-arms it to 2.
    /// </summary>
    private void OnGameplayEventChanged(BaseGameplayEvent gameplayEvent)
    {
        eventContainer.AddItem(gameplayEvent);
        eventContainer.SelectNextEventItem();

        if (gridChangeEvent != null)
        {
            if (gridChangeCountDown <= 0)
            {
                gridChangeCountDown = 2;
            }
            else
            {
                gridChangeCountDown--;
                if (gridChangeCountDown <= 0)
                {
                    FinishGridChange();
                }
                else
                {
                    ChangeGridChange();
                }
            }
        }
    }

    private void OnGridConfigChange(BaseGameplayEvent gameplayEvent)
    {
        gridChangeEvent = gameplayEvent;
        gridChangeCountDown = 0;
        StartGridChange();
        // The indicator is tinted with the next grid config's pillarRightColor1, or white when
        // there is none.
        var nextConfig = Singleton<GridControl>.Instance.nextGridConfig;
        if (nextConfig != null)
        {
            gridChangeImage.color = nextConfig.pillarRightColor1;
        }
        else
        {
            gridChangeImage.color = Color.white;
        }
    }

    #endregion GameplayEvents

    #region TutorialPanelControls

    public void OnCloseButtonClicked()
    {
        // Both buttons are disabled at once so a second click can't start another HidePanel during
        // the fade-out.
        continueButton.interactable = false;
        cancelButton.interactable = false;
        HidePanel(Singleton<TutorialControl>.Instance.NextTutorial);
    }

    public void OnSkipButtonClicked()
    {
        continueButton.interactable = false;
        cancelButton.interactable = false;
        HidePanel(Singleton<TutorialControl>.Instance.QuitGame);
    }

    #endregion TutorialPanelControls

    #region GridChange

    private void StartGridChange()
    {
        gridChagneObject.SetActive(true);
        // Grows to 0.9 rather than 1, leaving room for the 10% growth steps in ChangeGridChange.
        LeanTween.scale(gridChagneObject, Vector3.one * 0.9f, gridChangeAnimationTime).setEase(gridChangeAnimationCurve).setIgnoreTimeScale(true);
    }

    private void FinishGridChange()
    {
        LeanTween.scale(gridChagneObject, Vector3.zero, gridChangeAnimationTime).setEase(gridChangeAnimationCurve).setIgnoreTimeScale(true).setOnComplete(() => {
            gridChagneObject.SetActive(false);
            gridChangeEvent = null;
        });
    }

    private void ChangeGridChange()
    {
        Vector3 rotateAmount = gridChagneObject.transform.eulerAngles + Vector3.forward * 45;
        // Each step scales the current size by 1.1 and turns 45° about z. From 0.9, one step gives
        // 0.99.
        LeanTween.scale(gridChagneObject, gridChagneObject.transform.localScale * 1.1f, gridChangeAnimationTime).setEase(gridChangeAnimationCurve).setIgnoreTimeScale(true);
        LeanTween.rotate(gridChagneObject, rotateAmount, gridChangeAnimationTime).setEase(gridChangeAnimationCurve).setIgnoreTimeScale(true);
    }

    #endregion GridChange

    #region canvasFader
    private void ShowPanel(CanvasGroup panel, Action callback = null)
    {
        // The panel that HidePanel will fade. Each ShowPanel call replaces it.
        currentPanel = panel;

        continueButton.interactable = false;
        cancelButton.interactable = false;

        // Alpha is zeroed before activation so the panel doesn't flash at its previous alpha.
        panel.alpha = 0;
        panel.gameObject.SetActive(true);
        LeanTween.value(panel.gameObject, 0, 1, 0.5f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            panel.alpha = val;
        }).setOnComplete(() => {
            continueButton.interactable = true;
            cancelButton.interactable = true;
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void HidePanel(Action callback = null)
    {
        if (currentPanel == null)
        {
            return;
        }

        // Ends any running coroutine, including the finger loop and the staggered event-list fill.
        StopAllCoroutines();
        currentPanel.alpha = 0;
        currentPanel.gameObject.SetActive(true);
        LeanTween.value(currentPanel.gameObject, 1, 0, 0.5f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            currentPanel.alpha = val;
        }).setOnComplete(() => {
            // Once faded, the event and powerup extras are hidden. Clearing currentPanel makes
            // further HidePanel calls return early until the next ShowPanel.
            eventPanel.SetActive(false);
            clearAllPowerupButton.SetActive(false);
            powerPanel.SetActive(false);
            currentPanel = null;
            if (callback != null)
            {
                callback();
            }
        });
    }

    #endregion canvasFader
}
