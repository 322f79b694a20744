// Stand-in for the LeanTween tween library: every call the game's scripts make, advanced by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The easing curves the game's scripts name. Each maps a ratio in [0, 1] to an eased ratio
/// (standard Penner formulas); easeInBack dips below 0 before rising to 1.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeInQuad,
    easeOutQuad,
    easeInCubic,
    easeOutCubic,
    easeOutExpo,
    easeInBack,
}

/// <summary>
/// One running tween. Every set* call returns the same descriptor so calls can be chained.
/// </summary>
public class LTDescr
{
    private const float Epsilon = 1e-5f;

    /// <summary>
    /// A positive id that LeanTween.cancel(int) understands; never -24 (the game's "none").
    /// </summary>
    public int uniqueId { get; private set; }

    internal GameObject gameObject;
    internal bool removed;
    internal bool paused;
    internal Action<float> onUpdate;
    internal Action onComplete;

    private readonly bool hasObject;
    private readonly UnityEngine.Object target;
    private readonly float time;
    private float delay;
    private float passed;
    private bool started;
    private bool useUnscaledTime;
    private LeanTweenType ease = LeanTweenType.linear;
    private Action begin;
    private Func<float, bool, float> apply;

    /// <summary>
    /// gameObject is the owner that cancel and pause match (null for an ownerless value tween);
    /// target is the object that must still be alive for the tween to go on. begin reads the start
    /// value; apply(ratio, isEnd) writes the value and returns what onUpdate receives.
    /// </summary>
    internal LTDescr(int id, GameObject gameObject, UnityEngine.Object target, bool hasObject, float time,
        Action begin, Func<float, bool, float> apply)
    {
        uniqueId = id;
        this.gameObject = gameObject;
        this.target = target;
        this.hasObject = hasObject;
        this.time = time;
        this.begin = begin;
        this.apply = apply;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>
    /// Called every step after the value is written: with the value for value, moveLocalX,
    /// rotateY, rotateAround (angle so far) and alphaCanvas tweens, with the eased ratio otherwise.
    /// </summary>
    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        this.onUpdate = onUpdate;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    /// <summary>
    /// With true the tween advances by Time.unscaledDeltaTime, so it runs while timeScale is 0.
    /// </summary>
    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        useUnscaledTime = useUnScaledTime;
        return this;
    }

    /// <summary>
    /// Waits this long (in the tween's own time) before the start value is read.
    /// </summary>
    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>
    /// Advances the tween by one frame. Returns true when it is finished and must be removed;
    /// on the last step the exact end value is set, onUpdate gets it, then onComplete runs.
    /// </summary>
    internal bool Step()
    {
        if (hasObject && (gameObject == null || target == null))
        {
            return true;
        }
        if (paused)
        {
            return false;
        }
        float dt = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!started)
        {
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > Epsilon)
                {
                    return false;
                }
                dt = Math.Max(0f, -delay);
                delay = 0f;
            }
            started = true;
            if (begin != null)
            {
                begin();
            }
        }
        passed += dt;
        bool end = passed >= time - Epsilon;
        float ratio = end ? 1f : Ease(ease, passed / time);
        float value = apply(ratio, end);
        if (onUpdate != null)
        {
            onUpdate(value);
        }
        if (end)
        {
            LeanTween.Remove(this);
            if (onComplete != null)
            {
                onComplete();
            }
        }
        return end;
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const double s = 1.70158;
        double x = t;
        switch (type)
        {
            case LeanTweenType.easeInSine: return (float)(1.0 - Math.Cos(x * Math.PI / 2.0));
            case LeanTweenType.easeOutSine: return (float)Math.Sin(x * Math.PI / 2.0);
            case LeanTweenType.easeInOutSine: return (float)(-(Math.Cos(Math.PI * x) - 1.0) / 2.0);
            case LeanTweenType.easeInQuad: return (float)(x * x);
            case LeanTweenType.easeOutQuad: return (float)(-x * (x - 2.0));
            case LeanTweenType.easeInCubic: return (float)(x * x * x);
            case LeanTweenType.easeOutCubic: return (float)((x - 1.0) * (x - 1.0) * (x - 1.0) + 1.0);
            case LeanTweenType.easeOutExpo: return x >= 1.0 ? 1f : (float)(1.0 - Math.Pow(2.0, -10.0 * x));
            case LeanTweenType.easeInBack: return (float)(x * x * ((s + 1.0) * x - s));
            default: return t;
        }
    }
}

/// <summary>
/// Tweens on the engine stand-in's frame loop. The engine calls Update once a frame, after the
/// behaviours' Update. Tweens on a destroyed object stop silently; a callback that throws is
/// logged and its tween dropped without disturbing the others.
/// </summary>
public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static int nextId = 1;

    /// <summary>
    /// Advances every live tween by one frame. Tweens created during this call start next frame.
    /// </summary>
    internal static void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.removed)
            {
                continue;
            }
            try
            {
                if (d.Step())
                {
                    Remove(d);
                }
            }
            catch (Exception e)
            {
                Remove(d);
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    internal static void Remove(LTDescr d)
    {
        if (!d.removed)
        {
            d.removed = true;
            tweens.Remove(d);
        }
    }

    private static LTDescr Add(GameObject owner, UnityEngine.Object target, bool hasObject, float time,
        Action begin, Func<float, bool, float> apply)
    {
        if (nextId == -24 || nextId <= 0)
        {
            nextId = 1;
        }
        LTDescr d = new LTDescr(nextId++, owner, target, hasObject, time, begin, apply);
        tweens.Add(d);
        return d;
    }

    private static GameObject OwnerOf(Component component)
    {
        return ReferenceEquals(component, null) ? null : component.gameObject;
    }

    private static float Lerp(float from, float to, float r, bool end)
    {
        return end ? to : from + (to - from) * r;
    }

    private static Vector3 Lerp(Vector3 from, Vector3 to, float r, bool end)
    {
        return end ? to : new Vector3(Lerp(from.x, to.x, r, false), Lerp(from.y, to.y, r, false), Lerp(from.z, to.z, r, false));
    }

    /// <summary>
    /// The signed shortest turn from one angle to another, in [-180, 180).
    /// </summary>
    private static float DeltaAngle(float from, float to)
    {
        float d = (to - from + 180f) % 360f;
        if (d < 0f)
        {
            d += 360f;
        }
        return d - 180f;
    }

    private static float LerpAngle(float from, float to, float r, bool end)
    {
        return end ? to : from + DeltaAngle(from, to) * r;
    }

    // ---- value ----

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, gameObject, true, time, null, (r, end) =>
        {
            float v = Lerp(from, to, r, end);
            if (callOnUpdate != null)
            {
                callOnUpdate(v);
            }
            return v;
        });
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, gameObject, true, time, null, (r, end) => Lerp(from, to, r, end));
    }

    /// <summary>
    /// A tween with no owner: only finishing or cancel(uniqueId) stops it.
    /// </summary>
    public static LTDescr value(float from, float to, float time)
    {
        return Add(null, null, false, time, null, (r, end) => Lerp(from, to, r, end));
    }

    // ---- move ----

    /// <summary>
    /// Tweens transform.position.
    /// </summary>
    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return Add(gameObject, gameObject, true, time, () => from = gameObject.transform.position, (r, end) =>
        {
            gameObject.transform.position = Lerp(from, to, r, end);
            return r;
        });
    }

    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        return move(rectTransform, new Vector2(to.x, to.y), time);
    }

    /// <summary>
    /// Tweens the anchored position (x, y) of a UI element.
    /// </summary>
    public static LTDescr move(RectTransform rectTransform, Vector2 to, float time)
    {
        Vector2 from = default(Vector2);
        return Add(OwnerOf(rectTransform), rectTransform, true, time, () => from = rectTransform.anchoredPosition, (r, end) =>
        {
            rectTransform.anchoredPosition = new Vector2(Lerp(from.x, to.x, r, end), Lerp(from.y, to.y, r, end));
            return r;
        });
    }

    /// <summary>
    /// Tweens transform.localPosition.x, leaving y and z as they are each step.
    /// </summary>
    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return Add(gameObject, gameObject, true, time, () => from = gameObject.transform.localPosition.x, (r, end) =>
        {
            Transform t = gameObject.transform;
            Vector3 p = t.localPosition;
            float x = Lerp(from, to, r, end);
            t.localPosition = new Vector3(x, p.y, p.z);
            return x;
        });
    }

    // ---- rotate ----

    /// <summary>
    /// Tweens localEulerAngles to the target, each axis the short way round; ends exactly on the target.
    /// </summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return Add(gameObject, gameObject, true, time, () => from = gameObject.transform.localEulerAngles, (r, end) =>
        {
            gameObject.transform.localEulerAngles = new Vector3(LerpAngle(from.x, to.x, r, end), LerpAngle(from.y, to.y, r, end),
                LerpAngle(from.z, to.z, r, end));
            return r;
        });
    }

    /// <summary>
    /// Tweens localEulerAngles.y the short way round, leaving x and z as they are each step.
    /// </summary>
    public static LTDescr rotateY(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return Add(gameObject, gameObject, true, time, () => from = gameObject.transform.localEulerAngles.y, (r, end) =>
        {
            Transform t = gameObject.transform;
            Vector3 e = t.localEulerAngles;
            float y = LerpAngle(from, to, r, end);
            t.localEulerAngles = new Vector3(e.x, y, e.z);
            return y;
        });
    }

    /// <summary>
    /// Turns about the given local axis by addAngle degrees in all, applying each step's share with Rotate.
    /// </summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        float applied = 0f;
        return Add(gameObject, gameObject, true, time, null, (r, end) =>
        {
            float angle = Lerp(0f, add, r, end);
            gameObject.transform.Rotate(axis, angle - applied);
            applied = angle;
            return angle;
        });
    }

    // ---- scale, alpha, colour ----

    /// <summary>
    /// Tweens transform.localScale.
    /// </summary>
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return ScaleTransform(gameObject, ReferenceEquals(gameObject, null) ? null : gameObject.transform, to, time);
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        return ScaleTransform(OwnerOf(rectTransform), rectTransform, to, time);
    }

    private static LTDescr ScaleTransform(GameObject owner, Transform t, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return Add(owner, t, true, time, () => from = t.localScale, (r, end) =>
        {
            t.localScale = Lerp(from, to, r, end);
            return r;
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0f;
        return Add(OwnerOf(canvasGroup), canvasGroup, true, time, () => from = canvasGroup.alpha, (r, end) =>
        {
            canvasGroup.alpha = Lerp(from, to, r, end);
            return canvasGroup.alpha;
        });
    }

    /// <summary>
    /// Tweens the colour of the Graphic on the transform's object, found when the tween starts.
    /// Without a Graphic the tween only keeps time (its callbacks still run).
    /// </summary>
    public static LTDescr color(RectTransform rectTransform, Color to, float time)
    {
        Graphic graphic = null;
        Color from = default(Color);
        return Add(OwnerOf(rectTransform), rectTransform, true, time, () =>
        {
            graphic = rectTransform.GetComponent<Graphic>();
            if (graphic != null)
            {
                from = graphic.color;
            }
        }, (r, end) =>
        {
            if (graphic != null)
            {
                graphic.color = end ? to : new Color(Lerp(from.r, to.r, r, false), Lerp(from.g, to.g, r, false),
                    Lerp(from.b, to.b, r, false), Lerp(from.a, to.a, r, false));
            }
            return r;
        });
    }

    // ---- cancel, pause ----

    public static void cancel(GameObject gameObject)
    {
        cancel(gameObject, false);
    }

    /// <summary>
    /// Removes the object's tweens where they are. With callOnComplete each removed tween's
    /// onComplete runs at once, without moving it to its end value.
    /// </summary>
    public static void cancel(GameObject gameObject, bool callOnComplete)
    {
        if (ReferenceEquals(gameObject, null))
        {
            return;
        }
        List<LTDescr> hits = tweens.FindAll(d => ReferenceEquals(d.gameObject, gameObject));
        foreach (LTDescr d in hits)
        {
            Remove(d);
        }
        if (!callOnComplete)
        {
            return;
        }
        foreach (LTDescr d in hits)
        {
            if (d.onComplete == null)
            {
                continue;
            }
            try
            {
                d.onComplete();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// Cancels the tweens of the transform's gameObject.
    /// </summary>
    public static void cancel(RectTransform rectTransform)
    {
        if (!ReferenceEquals(rectTransform, null))
        {
            cancel(rectTransform.gameObject, false);
        }
    }

    /// <summary>
    /// Removes the tween with this uniqueId, without completing it.
    /// </summary>
    public static void cancel(int uniqueId)
    {
        LTDescr d = tweens.Find(x => x.uniqueId == uniqueId);
        if (d != null)
        {
            Remove(d);
        }
    }

    /// <summary>
    /// Holds the object's current tweens still; they stay cancellable and completable.
    /// </summary>
    public static void pause(GameObject gameObject)
    {
        foreach (LTDescr d in tweens)
        {
            if (!ReferenceEquals(gameObject, null) && ReferenceEquals(d.gameObject, gameObject))
            {
                d.paused = true;
            }
        }
    }
}
