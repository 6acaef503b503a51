using System;
using System.Collections;
using UnityEngine;

public static class DelayedCallExtensions
{
    /// <summary>
    /// Runs the action on this behaviour after the given scaled seconds, or real seconds when
    /// ignoreTimeScale is set.
    /// </summary>
    public static Coroutine DelayedCall(this MonoBehaviour behaviour, float seconds, Action action, bool ignoreTimeScale = false)
    {
        return behaviour.StartCoroutine(DelayedCallRoutine(seconds, action, ignoreTimeScale));
    }

    private static IEnumerator DelayedCallRoutine(float seconds, Action action, bool ignoreTimeScale)
    {
        if (ignoreTimeScale)
        {
            yield return new WaitForSecondsRealtime(seconds);
        }
        else
        {
            yield return new WaitForSeconds(seconds);
        }
        action();
    }
}
