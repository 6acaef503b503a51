// Stand-in for the hidden helper objects of the service SDKs (Play Games, AdMob, Unity Ads, Unity IAP) that hand their answers to the game on a later frame.
using System;
using System.Collections;
using UnityEngine;

internal class ServiceDriver : MonoBehaviour
{
    static ServiceDriver driver;

    // Runs the action on the next frame.
    public static void Later(Action action)
    {
        if (driver == null)
        {
            driver = new GameObject("~ServiceDriver").AddComponent<ServiceDriver>();
            DontDestroyOnLoad(driver.gameObject);
        }
        driver.StartCoroutine(Run(action));
    }

    static IEnumerator Run(Action action)
    {
        yield return null;
        action();
    }
}
