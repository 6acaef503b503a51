/*
 * Shows a rewarded-video button while an ad is ready and, when checkTime is set, hides it for one
 * minute after every third watch. The watch count and time are kept in PlayerPrefs, loaded in
 * Awake and saved on each click, so the limit holds across sessions. A finished video either
 * triggers the gameplay buy-back or grants 50 coins and saves the profile.
 */
using UnityEngine.Advertisements;
using UnityEngine;
using System;

public class RewardVideoButton : MonoBehaviour
{
    private DateTime? lastWatchedTime;
    private int? watchCounter;

    public GameObject button;
    public bool checkTime = true;

    public bool useForBuyBack;

    private void Awake()
    {
        if (PlayerPrefs.HasKey("watchedVideoDate"))
        {
            // The time is stored as the tick count of the local DateTime.Now.
            lastWatchedTime = new DateTime(long.Parse(PlayerPrefs.GetString("watchedVideoDate")));
        }

        if (PlayerPrefs.HasKey("watchedVideoCounter"))
        {
            watchCounter = PlayerPrefs.GetInt("watchedVideoCounter");
        }
    }

    public void Update()
    {
        if (checkTime && lastWatchedTime.HasValue && watchCounter.HasValue)
        {
            TimeSpan? timeSinceLastWatchedVideo = DateTime.Now - lastWatchedTime;
            // After the third, sixth and later multiples of three, the button stays hidden until a
            // minute has passed; counts 1 and 2 depend only on ad readiness.
            if (watchCounter.Value % 3 == 0)
            {
                if (timeSinceLastWatchedVideo.Value.TotalMinutes < 1f)
                {
                    //disable it only every 3 video
                    button.gameObject.SetActive(false);
                    return;
                }
            }
            button.gameObject.SetActive(UnityAdManager.Instance.IsReady());
        }
        else
        {
            button.gameObject.SetActive(UnityAdManager.Instance.IsReady());
        }
    }

    public void OnWatchVideoButtonClicked()
    {
        AudioManager.Instance.PlaySound("click");

        if (checkTime)
        {
            //save video counter and time
            lastWatchedTime = DateTime.Now;
            // Counted at click time, before the ad result is known, so a skipped video still
            // counts.
            watchCounter = watchCounter.HasValue ? watchCounter.Value + 1 : 1;

            PlayerPrefs.SetInt("watchedVideoCounter", watchCounter.Value);
            PlayerPrefs.SetString("watchedVideoDate", lastWatchedTime.Value.Ticks.ToString());
        }

        UnityAdManager.Instance.ShowAd((result) =>
        {
            if (result == ShowResult.Finished)
            {
                if (useForBuyBack)
                {
                    GameplayControl.Instance.OnBuyBackSuccess();
                }
                else
                {
                    BackendManager.Instance.playerProfile.AddCoin(50);
                    BackendManager.Instance.SaveProfile();
                    // The header is refreshed only when one exists.
                    if (HeaderControl.Instance != null)
                    {
                        HeaderControl.Instance.UpdateHeaderValues();
                    }
                }
            }
        });
    }
}
