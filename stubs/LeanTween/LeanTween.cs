// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType): GameObject tweens run on the DOTween stand-in's tween core.
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// No loop or curve values such as clamp, pingPong or animationCurve here, unlike LeanTween, whose
/// LeanTweenType also lists them.
/// </summary>
public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo, easeInCirc, easeOutCirc, easeInOutCirc,
    easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
    easeInElastic, easeOutElastic, easeInOutElastic, easeSpring, punch
}

// Easing curves, t and result 0..1: each family's "in" curve; "out" and "in-out" are made from it by symmetry.
internal static class EaseMath
{
    internal static float Eval(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.notUsed:
            case LeanTweenType.linear: return t;
            case LeanTweenType.easeSpring: return 1 - MathF.Cos(t * 4.5f * MathF.PI) * MathF.Exp(-6 * t);
            case LeanTweenType.punch: return MathF.Sin(t * 5 * MathF.PI) * (1 - t);
        }
        string n = type.ToString();
        if (n.StartsWith("easeInOut"))
        {
            var f = In(n.Substring(9));
            return t < 0.5f ? f(2 * t) / 2 : 1 - f(2 - 2 * t) / 2;
        }
        if (n.StartsWith("easeOut")) return 1 - In(n.Substring(7))(1 - t);
        return In(n.Substring(6))(t);
    }

    static Func<float, float> In(string family)
    {
        switch (family)
        {
            case "Quad": return t => t * t;
            case "Cubic": return t => t * t * t;
            case "Quart": return t => t * t * t * t;
            case "Quint": return t => t * t * t * t * t;
            case "Sine": return t => 1 - MathF.Cos(t * MathF.PI / 2);
            case "Expo": return t => t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1));
            case "Circ": return t => 1 - MathF.Sqrt(Math.Max(0, 1 - t * t));
            // An overshoot of 1.7 here, unlike the 1.70158 of LeanTween's back curves, so back
            // eases land slightly off its values.
            case "Back": return t => t * t * (2.7f * t - 1.7f);
            case "Elastic": return t => t <= 0 ? 0 : MathF.Pow(2, 10 * (t - 1)) * MathF.Cos((1 - t) * 2 * MathF.PI / 0.3f);
            case "Bounce": return t => MathF.Abs(MathF.Cos((1 - t) * 2.5f * MathF.PI)) * t * t;
            default: return t => t;
        }
    }
}

public class LTDescr
{
    internal readonly Tweener tw;
    internal Func<Color> colorNow;

    internal LTDescr(Tweener t)
    {
        tw = t;
        tw.ease = LeanTweenType.linear;
    }

    public LTDescr setOnComplete(Action onComplete) { tw.onComplete = () => onComplete(); return this; }
    public LTDescr setOnUpdate(Action onUpdate) { tw.onUpdate = (v, e) => onUpdate(); return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { tw.onUpdate = (v, e) => onUpdate(e); return this; }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        tw.onUpdate = (v, e) => onUpdate(colorNow != null ? colorNow() : ShortcutExtensions.C(v));
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate, object onUpdateParam)
    {
        tw.onUpdate = (v, e) => onUpdate(ShortcutExtensions.V(v));
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType) { tw.ease = easeType; tw.curve = null; return this; }
    public LTDescr setEase(AnimationCurve easeCurve) { tw.curve = easeCurve; return this; }
    public void cancel() { tw.Kill(); }
}

public static class LeanTween
{
    static LTDescr Make(UnityEngine.Object target, Func<float[]> get, Action<float[]> set, float[] to, float time, bool wrap = false)
    {
        var w = ShortcutExtensions.Make(target, get, set, to, time);
        w.wrap = wrap;
        return new LTDescr(w);
    }

    static float[] A(Vector3 v) { return ShortcutExtensions.A(v); }
    static Vector3 V(float[] a) { return ShortcutExtensions.V(a); }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Make(t, () => A(t.localPosition), a => t.localPosition = V(a), A(to), time);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Make(t, () => A(t.position), a => t.position = V(a), A(to), time);
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Make(t, () => A(t.localRotation.eulerAngles), a => t.localRotation = Quaternion.Euler(V(a)), A(to), time, true);
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Make(t, () => A(t.rotation.eulerAngles), a => t.rotation = Quaternion.Euler(V(a)), A(to), time, true);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var t = gameObject.transform;
        return Make(t, () => A(t.localScale), a => t.localScale = V(a), A(to), time);
    }

    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        return Paint(gameObject, ShortcutExtensions.A(to), ShortcutExtensions.A, (c, a) => ShortcutExtensions.C(a), time);
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        return Paint(gameObject, new[] { to }, c => new[] { c.a }, (c, a) => { c.a = a[0]; return c; }, time);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Make(gameObject, () => new[] { from }, a => callOnUpdate(a[0]), new[] { to }, time);
    }

    // Colour of the object's SpriteRenderer, else of its Renderer's material.
    static LTDescr Paint(GameObject go, float[] to, Func<Color, float[]> pick, Func<Color, float[], Color> put, float time)
    {
        var s = go.GetComponent<SpriteRenderer>();
        var r = s == null ? go.GetComponent<Renderer>() : null;
        Func<Color> get = () => s != null ? s.color : r.material.color;
        Action<Color> set = c => { if (s != null) s.color = c; else r.material.color = c; };
        var d = Make(s != null ? (UnityEngine.Object)s : r, () => pick(get()), a => set(put(get(), a)), to, time);
        d.colorNow = get;
        return d;
    }
}
