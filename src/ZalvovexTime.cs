/*
 * Static wrappers over Unity's Time. It also provides a whole-second UTC clock, counted from a
 * fixed epoch, that advances with real time since startup instead of rereading the system clock.
 */
using UnityEngine;
using System;

public class ZalvovexTime
{
    public static bool paused
    {
        get { return timeScale <= 0; }
        // Unpausing always sets timeScale to 1, dropping any earlier custom scale.
        set { timeScale = value ? 0 : 1; }
    }

    public static float timeScale
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }

    public static float time
    {
        get { return Time.time; }
    }

    public static float realTime
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static float smoothDeltaTime
    {
        get { return Time.smoothDeltaTime; }
    }

    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }

    public static float fixedDeltaTime
    {
        get { return Time.fixedDeltaTime; }
    }

    public static int ConvertToInternalSeconds(DateTime time)
    {
        DateTime startAppTime = new DateTime(2000, 1, 1);
        // The cast truncates toward zero, and times before the epoch give negative counts.
        return (int)(time - startAppTime).TotalSeconds;
    }

    private static int _startTime = -1;

    private static float _startRealTime;

    public static int realWorldUtcTime
    {
        get
        {
            if (_startTime < 0)
            {
                _startTime = ConvertToInternalSeconds(DateTime.UtcNow);
                _startRealTime = realTime;
            }
            // The first read anchors the clock. If it starts at 1000 when realTime is 5.0, then at
            // realTime 7.9 it returns 1000 + 2 = 1002.
            return _startTime + Mathf.FloorToInt(realTime - _startRealTime);
        }
    }
}
