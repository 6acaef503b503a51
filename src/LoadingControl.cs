/*
 * Plays a loading-screen intro each time the object is enabled. After one real second the logo
 * drops in from 600 units above and the pillar fades in while rising 50 units. 0.05 seconds later
 * the button grows from zero scale while rising 20 units. Disabling resets the pillar's alpha and
 * the button's scale and stops the coroutine, so the next enable replays from a hidden state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingControl : MonoBehaviour
{
    public CanvasGroup pillar;
    public GameObject button;
    public CanvasGroup loading;
    public Image logo;

    public float animationTime;
    public float logoAnimationTime;

    public AnimationCurve animationCurve;
    public AnimationCurve logoAnimationCurve;

    private void OnEnable()
    {
        StartCoroutine(StartAnimation());
    }

    private void OnDisable()
    {
        pillar.alpha = 0;
        button.transform.localScale = Vector3.zero;
        StopAllCoroutines();
    }

    IEnumerator StartAnimation()
    {
        // Waits in real time, so a zero time scale does not hold back the intro.
        yield return new WaitForSecondsRealtime(1f);
        // Each position is captured right before its offset, so every tween returns the element to
        // where it stood when the step began.
        var originalLogoPosition = logo.transform.position;
        logo.transform.position += Vector3.up * 600;
        logo.gameObject.SetActive(true);

        LeanTween.move(logo.gameObject, originalLogoPosition, logoAnimationTime)
         .setEase(logoAnimationCurve)
         .setIgnoreTimeScale(true);

        Vector3 originalPosition = pillar.transform.position;
        pillar.alpha = 0;
        pillar.transform.position += Vector3.down * 50;

        LeanTween.value(pillar.gameObject, 0f, 1f, animationTime)
            .setEase(LeanTweenType.easeOutSine)
            .setOnUpdate((float val) =>
            {
                pillar.alpha = val;
            })
            .setIgnoreTimeScale(true);

        LeanTween.move(pillar.gameObject, originalPosition, animationTime)
            .setEase(animationCurve)
            .setIgnoreTimeScale(true);

        yield return new WaitForSecondsRealtime(0.05f);
        var originalButtonPosition = button.transform.position;
        button.transform.localScale = Vector3.zero;
        button.transform.position += Vector3.down * 20;

        LeanTween.scale(button, Vector3.one, animationTime)
            .setEase(LeanTweenType.easeOutSine)
            .setIgnoreTimeScale(true);

        LeanTween.move(button, originalButtonPosition, animationTime)
            .setEase(animationCurve)
            .setIgnoreTimeScale(true);
    }
}
