/*
 * Keeps the top bar's coin, gem, level and XP readouts in step with the backend player profile,
 * and animates both its intro and each currency change. Initialize must run once before use: it
 * subscribes to the spend-money event, writes the totals without animation, records the panel
 * positions and then starts the staggered intro. Later changes arrive in two ways. The event
 * recounts one currency, and UpdateHeaderValues recounts whichever totals differ from the text
 * shown. RefreshCurrency tweens the number, its colour and a scale pulse on the text object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HeaderControl : ZalvovexUtils.Singleton<HeaderControl>
{
    /// <summary>
    /// Seconds for one currency count and its scale pulse; the pulse spends half of this growing
    /// and half shrinking.
    /// </summary>
    public float currencyAnimationTime = 2;
    public float animationTime = 0.8f;
    public AnimationCurve animationCurve;

    public GameObject bottomLine;
    public CanvasGroup coinPanel;
    public Text coinPanelText;
    public GameObject separator;
    public CanvasGroup gemPanel;
    public Text gemPanelText;

    public CanvasGroup xpPanel;
    public Text xpPanelText;
    public Text currentLevelText;
    public Color positiveChangeColor;
    public Color negativeChangeColor;
    /// <summary>
    /// Set in Initialize before the intro shifts the panels, so the move tweens return them to
    /// their layout positions.
    /// </summary>
    private Vector3 originalCoinPanelPosition;
    private Vector3 originalGemPanelPosition;
    private Vector3 originalXPPanelPosition;

    private void OnDestroy()
    {
        // The instance is checked before unsubscribing, so destroying the header doesn't throw
        // when the manager is already gone.
        if (BackendManager.Instance != null)
        {
            BackendManager.Instance.OnSpendMoney -= OnMoneySpend;
        }
    }

    public void Initialize()
    {
        BackendManager.Instance.OnSpendMoney += OnMoneySpend;

        // Writing the texts first without animation means the first event-driven refresh counts
        // from the real totals instead of from whatever the text held.
        UpdateHeaderValues(false);
        // The positions must be read before StartAnimation moves the panels up 50 units; read
        // afterwards, the move tweens would land on the shifted spots.
        originalCoinPanelPosition = coinPanel.transform.position;
        originalGemPanelPosition = gemPanel.transform.position;
        originalXPPanelPosition = xpPanel.transform.position;
        StartCoroutine(StartAnimation());
    }

    /// <summary>
    /// Timeline in real seconds: the coin panel fades and slides at 0, the separator scales at
    /// 0.05, the gem panel and bottom line start at 0.15, and the XP panel fades at 0.2. Every
    /// tween ignores the time scale, so the intro plays even while the game is paused.
    /// </summary>
    IEnumerator StartAnimation()
    {
        coinPanel.transform.position += Vector3.up * 50;
        gemPanel.transform.position += Vector3.up * 50;

        LeanTween.value(coinPanel.gameObject, 0f, 1f, animationTime)
            .setEase(LeanTweenType.easeOutSine)
            .setOnUpdate((float val) =>
            {
                coinPanel.alpha = val;
            })
            .setIgnoreTimeScale(true);


        LeanTween.move(coinPanel.gameObject, originalCoinPanelPosition, animationTime)
            .setEase(animationCurve)
            .setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.05f);
        LeanTween.scale(separator, Vector3.one, animationTime)
                                    .setEase(LeanTweenType.easeOutSine)
                                    .setIgnoreTimeScale(true);
        yield return new WaitForSecondsRealtime(0.1f);

        // The gem panel uses a fixed 0.6 seconds here rather than animationTime.
        LeanTween.value(gemPanel.gameObject, 0f, 1f, 0.6f)
            .setEase(LeanTweenType.easeOutSine)
            .setOnUpdate((float val) =>
            {
                gemPanel.alpha = val;
            })
            .setIgnoreTimeScale(true);


        LeanTween.move(gemPanel.gameObject, originalGemPanelPosition, 0.6f)
            .setEase(animationCurve)
            .setIgnoreTimeScale(true);

        LeanTween.scale(bottomLine, Vector3.one, animationTime)
                                            .setEase(LeanTweenType.easeOutSine)
                                            .setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.05f);
        LeanTween.value(xpPanel.gameObject, 0f, 1f, animationTime)
            .setEase(LeanTweenType.easeOutSine)
            .setOnUpdate((float val) =>
            {
                xpPanel.alpha = val;
            })
            .setIgnoreTimeScale(true);
    }

    /// <summary>
    /// amount is not used; the new total is read from the profile instead.
    /// </summary>
    private void OnMoneySpend(BackendManager.eCurrencyTypes currencyType, int amount)
    {
        switch (currencyType)
        {
            case BackendManager.eCurrencyTypes.Coin:
                RefreshCurrency(coinPanelText, BackendManager.Instance.playerProfile.coins);
                break;
            case BackendManager.eCurrencyTypes.Gem:
                RefreshCurrency(gemPanelText, BackendManager.Instance.playerProfile.diamonds);
                break;
            default:
                break;
        }
    }

    public void UpdateHeaderValues(bool animate = true)
    {
        // With no profile, every text keeps whatever it already shows.
        if (BackendManager.Instance.playerProfile == null)
        {
            return;
        }

        if (!animate)
        {
            coinPanelText.text = BackendManager.Instance.playerProfile.coins.ToString();
            gemPanelText.text = BackendManager.Instance.playerProfile.diamonds.ToString();
        }
        else
        {
            // Comparing against the shown text skips the count and pulse for an unchanged
            // currency; text "120" with 120 coins does nothing.
            if (!coinPanelText.text.Equals(BackendManager.Instance.playerProfile.coins.ToString()))
            {
                RefreshCurrency(coinPanelText, BackendManager.Instance.playerProfile.coins);
            }

            if (!gemPanelText.text.Equals(BackendManager.Instance.playerProfile.diamonds.ToString()))
            {
                RefreshCurrency(gemPanelText, BackendManager.Instance.playerProfile.diamonds);
            }
        }

        currentLevelText.text = BackendManager.Instance.playerProfile.playerLevel.ToString();
        // The config for the next level supplies the XP target. Level 4 with 120 XP and a level-5
        // requirement of 300 shows "120/300"; with no config for the next level, only "120"
        // appears.
        var currentLevelConfig = LevelConfiguration.Instance.GetLevelConfig(BackendManager.Instance.playerProfile.playerLevel + 1);
        xpPanelText.text = currentLevelConfig == null ? BackendManager.Instance.playerProfile.playerXp.ToString()
         : string.Format("{0}/{1}", BackendManager.Instance.playerProfile.playerXp, currentLevelConfig.requiredXp);
    }

    public void RefreshCurrency(Text currencyText, long vaue)
    {
        long currentValue = 0;
        // A non-numeric text leaves the colour unchanged and the count starts from 0.
        if (long.TryParse(currencyText.text, out currentValue))
        {
            // With "100" shown and a new value of 40, the decrease colour is used and the count
            // runs from 100 down to 40; equal values take the increase colour.
            currencyText.color = currentValue > vaue ? negativeChangeColor : positiveChangeColor;
        }

        // Cancelling every tween on the text object stops an earlier count from overwriting the
        // new one; it also drops any scale pulse still running on that object.
        LeanTween.cancel(currencyText.gameObject);
        LeanTween.value(currencyText.gameObject, currentValue, vaue, currencyAnimationTime)
            .setEase(LeanTweenType.easeOutSine)
            .setOnUpdate((float val) =>
            {
                // CeilToInt rounds the tweened float up, so a count from 100 to 40 reads 41 at
                // 40.3 and ends on 40.
                currencyText.text = Mathf.CeilToInt(val).ToString();
            })
            .setOnComplete(() =>
            {
                // Once the count ends, the colour returns to white whichever direction it went.
                currencyText.color = Color.white;
            });

        // Scales up to 1.2 over half the time, then the completion callback starts the shrink back
        // to 1 for the other half.
        LeanTween.scale(currencyText.gameObject, Vector3.one * 1.2f, currencyAnimationTime / 2)
            .setEase(LeanTweenType.easeInSine)
            .setOnComplete(() =>
            {
                LeanTween.scale(currencyText.gameObject, Vector3.one, currencyAnimationTime / 2)
                    .setEase(LeanTweenType.easeOutSine);
            });
    }
}
