// Stand-in for the LeanTween add-on: a small tween engine (only the members src calls), driven by a hidden persistent object.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five of LeanTween's ease types exist here.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutSine,
    easeInSine,
    easeOutCubic,
    easeInCubic,
}

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float passed;
    internal bool ignoreTimeScale;
    internal bool done;
    internal Action<float> apply;
    internal Action<float> onUpdateFloat;
    internal Action<Color> onUpdateColor;
    internal Action onComplete;
    LeanTweenType ease;
    AnimationCurve curve;

    public LTDescr setEase(LeanTweenType ease)
    {
        this.ease = ease;
        curve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve curve)
    {
        this.curve = curve;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool ignoreTimeScale)
    {
        this.ignoreTimeScale = ignoreTimeScale;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    // Advances the tween by dt seconds; true once it reached its end.
    internal bool Step(float dt)
    {
        passed += dt;
        float ratio = time <= 0 ? 1 : Math.Min(passed / time, 1);
        apply(curve != null ? curve.Evaluate(ratio) : Ease(ratio));
        return ratio >= 1;
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
            case LeanTweenType.easeOutCubic: return 1 + (t - 1) * (t - 1) * (t - 1);
            case LeanTweenType.easeInCubic: return t * t * t;
            default: return t;
        }
    }
}

public class LeanTween : MonoBehaviour
{
    static LeanTween driver;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(gameObject, time, e => d.onUpdateFloat?.Invoke(L(from, to, e)));
        return d;
    }

    public static LTDescr value(GameObject gameObject, Color from, Color to, float time)
    {
        LTDescr d = null;
        d = Add(gameObject, time, e => d.onUpdateColor?.Invoke(new Color(L(from.r, to.r, e), L(from.g, to.g, e), L(from.b, to.b, e), L(from.a, to.a, e))));
        return d;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.position;
        return Add(gameObject, time, e => t.position = V(from, to, e));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.localPosition;
        return Add(gameObject, time, e => t.localPosition = V(from, to, e));
    }

    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = t.position.x;
        return Add(gameObject, time, e =>
        {
            Vector3 p = t.position;
            p.x = L(from, to, e);
            t.position = p;
        });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = t.localPosition.y;
        return Add(gameObject, time, e =>
        {
            Vector3 p = t.localPosition;
            p.y = L(from, to, e);
            t.localPosition = p;
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.localScale;
        return Add(gameObject, time, e => t.localScale = V(from, to, e));
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = t.eulerAngles;
        return Add(gameObject, time, e => t.eulerAngles = V(from, to, e));
    }

    // Drops the object's tweens without completing them.
    public static void cancel(GameObject gameObject)
    {
        if (driver == null)
        {
            return;
        }
        foreach (LTDescr d in driver.tweens)
        {
            if (d.target == gameObject)
            {
                d.done = true;
            }
        }
        driver.tweens.RemoveAll(d => d.done);
    }

    /// <summary>
    /// Tweens pile up in an unbounded list here, whereas LeanTween itself works from a fixed pool
    /// of slots set up by its init.
    /// </summary>
    static LTDescr Add(GameObject gameObject, float time, Action<float> apply)
    {
        if (driver == null)
        {
            driver = new GameObject("~LeanTween").AddComponent<LeanTween>();
            DontDestroyOnLoad(driver.gameObject);
        }
        LTDescr d = new LTDescr { target = gameObject, time = time, apply = apply };
        driver.tweens.Add(d);
        return d;
    }

    static float L(float from, float to, float e)
    {
        return from * (1 - e) + to * e;
    }

    static Vector3 V(Vector3 from, Vector3 to, float e)
    {
        return new Vector3(L(from.x, to.x, e), L(from.y, to.y, e), L(from.z, to.z, e));
    }

    void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.done)
            {
                continue;
            }
            // A tween whose object is destroyed ends without completing.
            bool finished = d.target == null || d.Step(d.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
            if (finished)
            {
                d.done = true;
                tweens.Remove(d);
                if (d.target != null)
                {
                    d.onComplete?.Invoke();
                }
            }
        }
    }
}
