/*
 * Plays the end-of-round result popup as a chain of coroutines. The panel scales in and the score
 * counts up, then the panel grows to reveal an XP section, then a coin section, then the continue
 * and retry buttons. Each stage starts the next one after 70% of its own count-up time, so a
 * count-up overlaps the following stage. A left mouse press stops the chain through
 * FinishWindowAnimation, which cancels every tween and snaps all widgets to their end state. End
 * values come from the GameplayControl singleton's score, collectedXP and coinSum, and the
 * highscore label depends on backend leaderboard data.
 */
using System.Collections;
using System.Collections.Generic;
using static ZalvovexUtils;
using UnityEngine;
using UnityEngine.UI;

public class ResultPopupControl : MonoBehaviour
{
    /// <summary>
    /// Value currently shown in scoreText. The score tween starts from it and writes each frame
    /// back into it.
    /// </summary>
    private int currentScore;
    /// <summary>
    /// Set once the window has been snapped, so later clicks in Update do nothing until ShowPopup
    /// clears it.
    /// </summary>
    private bool forceFinished;

    public AnimationCurve animationCurve;

    public GameObject contentPanel;

    [Header("ScorePanel")]
    public Text scoreText;
    public GameObject newHighscoreText;

    [Header("XPPanel")]
    public float targetXPPanelHeight;
    public GameObject xpSeparator;
    public Image xpImage;
    public CanvasGroup xpPanel;
    public Text xpText;

    [Header("CoinPanel")]
    public float targetPanelHeight;
    public GameObject coinSeparator;
    public Image coinImage;
    public CanvasGroup coinPanel;
    public Text coinText;

    [Header("ContinuePanel")]
    public float maxPanelHeight;
    public GameObject continueSeparator;
    public Button continueButton;
    public Button retryButton;

    public float openAnimationTime = 0.6f;

    /// <summary>
    /// Realtime seconds per count-up. The next stage starts after 70% of this, so the default of 3
    /// hands over at 2.1 s.
    /// </summary>
    public float scoreCountAnimationTime = 3;
    public float xpCountAnimationTime = 3;
    public float coinCountAnimationTime = 3;

    /// <summary>
    /// Entry point that resets the shown score and skip flag before starting the first stage.
    /// </summary>
    public void ShowPopup()
    {
        forceFinished = false;
        currentScore = 0;

        StartCoroutine(StartInitialState());
    }

    public void Update()
    {
        // The first left press while the sequence is unfinished jumps to the end, and any further
        // presses are ignored.
        if (!forceFinished && Input.GetMouseButtonDown(0))
        {
            FinishWindowAnimation();
        }
    }

    private void FinishWindowAnimation()
    {
        forceFinished = true;
        // Stopping coroutines first keeps a stage that is mid-wait from starting new tweens after
        // the cancels below.
        StopAllCoroutines();

        SetHighscoreText();

        LeanTween.cancel(contentPanel);
        contentPanel.transform.localScale = Vector3.one;

        LeanTween.cancel(scoreText.gameObject);
        scoreText.text = Singleton<GameplayControl>.Instance.score.ToString();

        LeanTween.cancel(xpSeparator.gameObject);
        xpSeparator.transform.localScale = Vector3.one;

        LeanTween.cancel(xpImage.gameObject);
        xpImage.color = Color.white;

        LeanTween.cancel(xpPanel.gameObject);
        xpPanel.alpha = 1;

        LeanTween.cancel(xpText.gameObject);
        xpText.text = Singleton<GameplayControl>.Instance.collectedXP.ToString();

        LeanTween.cancel(coinSeparator.gameObject);
        coinSeparator.transform.localScale = Vector3.one;

        LeanTween.cancel(coinImage.gameObject);
        // Only the alpha is raised here, so the coin image keeps its configured RGB color.
        Color color = coinImage.color;
        color.a = 1;
        coinImage.color = color;

        LeanTween.cancel(coinPanel.gameObject);
        coinPanel.alpha = 1;

        LeanTween.cancel(coinText.gameObject);
        coinText.text = Singleton<GameplayControl>.Instance.coinSum.ToString();

        LeanTween.cancel(continueSeparator.gameObject);
        continueSeparator.transform.localScale = Vector3.one;

        LeanTween.cancel(continueButton.gameObject);
        continueButton.transform.localScale = Vector3.one;

        LeanTween.cancel(retryButton.gameObject);
        retryButton.transform.localScale = Vector3.one;

        // Both buttons are re-enabled because the continue stage disables them while they scale in
        // and may have been stopped before it could re-enable them.
        continueButton.interactable = true;
        retryButton.interactable = true;

        // Snaps the height to the value StartContinuePanel would end at.
        RectTransform rect = contentPanel.transform as RectTransform;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxPanelHeight);
    }

    #region Animation
    private IEnumerator StartInitialState()
    {
        // Shows 0, because ShowPopup has just reset currentScore.
        scoreText.text = currentScore.ToString();
        SetHighscoreText();
        // Unscaled-time tweens and WaitForSecondsRealtime keep the sequence running even if
        // Time.timeScale is 0.
        LeanTween.scale(contentPanel, Vector3.one, openAnimationTime).setEase(animationCurve).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(openAnimationTime);

        // The value is truncated by the int cast, so 149.9 shows 149 until the tween reaches the
        // end value.
        LeanTween.value(scoreText.gameObject, currentScore, Singleton<GameplayControl>.Instance.score, scoreCountAnimationTime).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            currentScore = (int)val;
            scoreText.text = currentScore.ToString();
        });

        // With defaults the XP stage starts 2.1 s into the score count, while its last 0.9 s still
        // runs.
        yield return new WaitForSecondsRealtime(scoreCountAnimationTime * 0.7f);
        StartCoroutine(StartXPState());
    }

    private IEnumerator StartXPState()
    {
        xpText.text = "0";
        RectTransform panelTransform = contentPanel.transform as RectTransform;
        // Starts from the current height so growth continues from wherever the previous stage left
        // the panel. Because the tween is keyed to contentPanel, LeanTween.cancel(contentPanel)
        // also stops it.
        LeanTween.value(contentPanel, panelTransform.rect.height, targetXPPanelHeight, openAnimationTime).setEase(animationCurve).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            panelTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, val);
        });

        yield return new WaitForSecondsRealtime(openAnimationTime);
        // The separator, icon and section fade are staggered in 0.1 s steps after the panel has
        // finished growing.
        LeanTween.scale(xpSeparator, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.1f);
        LeanTween.value(xpImage.gameObject, 0, 1f, 1).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            Color color = xpImage.color;
            color.a = val;
            xpImage.color = color;
        });

        yield return new WaitForSecondsRealtime(0.1f);
        LeanTween.value(xpPanel.gameObject, 0, 1, 0.8f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            xpPanel.alpha = val;
        });

        // The XP count starts together with the section fade and runs for xpCountAnimationTime.
        LeanTween.value(xpText.gameObject, 0, Singleton<GameplayControl>.Instance.collectedXP, xpCountAnimationTime).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            xpText.text = ((int)val).ToString();
        });

        yield return new WaitForSecondsRealtime(xpCountAnimationTime * 0.7f);
        StartCoroutine(StartCoinState());
    }

    private IEnumerator StartCoinState()
    {
        // Same steps as the XP stage, applied to the coin widgets and targetPanelHeight.
        coinText.text = "0";
        RectTransform panelTransform = contentPanel.transform as RectTransform;
        LeanTween.value(contentPanel, panelTransform.rect.height, targetPanelHeight, openAnimationTime).setEase(animationCurve).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            panelTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, val);
        });

        yield return new WaitForSecondsRealtime(openAnimationTime);
        LeanTween.scale(coinSeparator, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.1f);
        LeanTween.value(coinImage.gameObject, 0, 1f, 1).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            Color color = coinImage.color;
            color.a = val;
            coinImage.color = color;
        });

        yield return new WaitForSecondsRealtime(0.1f);
        LeanTween.value(coinPanel.gameObject, 0, 1, 0.8f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            coinPanel.alpha = val;
        });

        LeanTween.value(coinText.gameObject, 0, Singleton<GameplayControl>.Instance.coinSum, coinCountAnimationTime).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            coinText.text = ((int)val).ToString();
        });

        yield return new WaitForSecondsRealtime(coinCountAnimationTime * 0.7f);
        StartCoroutine(StartContinuePanel());
    }

    private IEnumerator StartContinuePanel()
    {
        RectTransform panelTransform = contentPanel.transform as RectTransform;
        LeanTween.value(contentPanel, panelTransform.rect.height, maxPanelHeight, openAnimationTime).setEase(animationCurve).setIgnoreTimeScale(true).setOnUpdate((float val) => {
            panelTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, val);
        });

        yield return new WaitForSecondsRealtime(openAnimationTime);
        LeanTween.scale(continueSeparator, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutCubic).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.1f);
        // The buttons ignore clicks while they scale in and are re-enabled once the 0.5 s tween
        // has finished.
        continueButton.interactable = false;
        LeanTween.scale(continueButton.gameObject, Vector3.one, 0.5f).setEase(animationCurve).setIgnoreTimeScale(true);

        retryButton.interactable = false;
        LeanTween.scale(retryButton.gameObject, Vector3.one, 0.5f).setEase(animationCurve).setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.5f);
        continueButton.interactable = true;
        retryButton.interactable = true;
    }

    private void SetHighscoreText()
    {
        // Shown only for a logged-in backend user. It is shown when the player has no leaderboard
        // data, or when the stored Score exists and the current score is strictly higher. With a
        // stored 500, a score of 500 hides it and 501 shows it. Data without a Score hides it.
        if (Singleton<BackendManager>.Instance != null && Singleton<BackendManager>.Instance.IsLoggedIn)
        {
            newHighscoreText.SetActive(
            Singleton<BackendManager>.Instance.leaderboardManager.currentPlayerLeaderboardData == null ||
            (Singleton<BackendManager>.Instance.leaderboardManager.currentPlayerLeaderboardData != null && Singleton<BackendManager>.Instance.leaderboardManager.currentPlayerLeaderboardData.Score.HasValue ?
            Singleton<GameplayControl>.Instance.score > Singleton<BackendManager>.Instance.leaderboardManager.currentPlayerLeaderboardData.Score :
            false));
        }
        else
        {
            newHighscoreText.SetActive(false);
        }
    }
    #endregion Animation
}
