/*
 * Fades a CanvasGroup's alpha between 0 and 1 over FadeTime seconds, after InitialDelay seconds,
 * once the public Fade call hands it a canvas. Update then advances it each frame and sets the
 * alpha through the private Fade overload, and FinalizeFade snaps to the end value and runs the
 * callback.
 */
using System;
using UnityEngine;

public class CanvasFader : MonoBehaviour
{
    public enum FadeDirection
    {
        FadeIn,
        FadeOut,
    }

    public float FadeTime;
    public float InitialDelay;
    public bool IgnoreTimeScale;
    FadeDirection FDirection = FadeDirection.FadeIn;
    CanvasGroup TargetCanvas = null;
    float ElapsedFadeTime = 0.0f;
    float SavedRealtime = 0.0f;
    Action OnFadeCompleteEvent = null;

    void Update()
    {
        if (TargetCanvas != null)
        {
            // This check runs before the frame's time is added, so the snap to the end alpha comes
            // the frame after elapsed passes delay plus fade time.
            if (ElapsedFadeTime > (FadeTime + InitialDelay))
            {
                FinalizeFade();
            }
            else
            {
                float deltaTime = Time.deltaTime;
                if (IgnoreTimeScale)
                {
                    deltaTime = Time.realtimeSinceStartup - SavedRealtime;
                    SavedRealtime = Time.realtimeSinceStartup;
                }
                Fade(deltaTime);
            }
        }
    }

    public void Fade(CanvasGroup canvas, FadeDirection direction, Action callback = null)
    {
        // Calling again in mid-fade restarts from the start alpha and replaces the pending
        // callback without running it.
        TargetCanvas = canvas;
        FDirection = direction;
        ElapsedFadeTime = 0f;
        // Seeds the real-time clock so the first unscaled step is measured from this call.
        SavedRealtime = Time.realtimeSinceStartup;
        OnFadeCompleteEvent = callback;
    }

    void FinalizeFade()
    {
        TargetCanvas.alpha = (FDirection == FadeDirection.FadeIn) ? 1.0f : 0.0f;
        // The canvas is cleared before the callback runs, so a callback that starts a new fade
        // keeps its new canvas.
        TargetCanvas = null;
        if (OnFadeCompleteEvent != null)
            OnFadeCompleteEvent();
    }

    void Fade(float deltaTime)
    {
        ElapsedFadeTime += deltaTime;
        if (ElapsedFadeTime > InitialDelay)
        {
            float startAlpha = (FDirection == FadeDirection.FadeIn) ? 0.0f : 1.0f;
            float endAlpha = (FDirection == FadeDirection.FadeIn) ? 1.0f : 0.0f;
            // Mathf.Lerp clamps t to 0..1. With a delay of 0.5, a fade time of 1 and an elapsed
            // time of 1.0, t is 0.5 and a fade-in sets alpha to 0.5.
            TargetCanvas.alpha = Mathf.Lerp(startAlpha, endAlpha, (ElapsedFadeTime - InitialDelay) / FadeTime);
        }
    }
}
