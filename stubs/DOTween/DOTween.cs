// Stand-in for DOTween (DG.Tweening): tweens and sequences ticked every engine frame by a hidden runner; also the LeanTween stand-in's core.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    /// <summary>
    /// Only Linear and OutQuad exist in this stub, unlike DOTween, whose Ease has many more curves;
    /// a Tweener with no SetEase uses the quadratic out curve, which matches DOTween's default
    /// ease.
    /// </summary>
    public enum Ease { Linear, OutQuad }
    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// Only two modes here, unlike DOTween, which also offers WorldAxisAdd and LocalAxisAdd; Fast
    /// turns a Tweener's wrap on, so each angle takes the short way round, and FastBeyond360 turns
    /// it off.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true, started, complete, killed;
        internal UnityEngine.Object target;
        internal Sequence parent;
        internal TweenCallback onComplete, onPlay;

        internal Tween() { TweenRunner.Add(this); }

        /// <summary>
        /// No complete flag here, unlike DOTween's Kill(bool complete = false); the tween is only
        /// marked, and nothing steps it after that.
        /// </summary>
        public void Kill() { killed = true; }

        // Whole length: delay plus every loop (infinite for endless loops).
        internal float Full { get { return loops < 0 ? float.PositiveInfinity : delay + duration * Math.Max(loops, 1); } }

        // Brings the tween to t seconds after it was created (or inserted).
        internal void Step(float t)
        {
            if ((object)target != null && target == null) { killed = true; return; }
            if (t < delay) return;
            if (!started)
            {
                started = true;
                Startup();
                onPlay?.Invoke();
                if (killed) return;
            }
            Advance(t - delay);
        }

        internal virtual void Startup() { }
        internal abstract void Advance(float t);

        internal void Finish()
        {
            complete = true;
            onComplete?.Invoke();
            if (autoKill) killed = true;
        }
    }

    // A tween of one to four numbers read and written through a getter and a setter.
    public class Tweener : Tween
    {
        internal Func<float[]> get;
        internal Action<float[]> set;
        internal float[] endArg, start, change;
        internal bool relative, speedBased, wrap;
        internal LeanTweenType ease = LeanTweenType.easeOutQuad;
        internal AnimationCurve curve;
        internal Action<float[], float> onUpdate;

        internal override void Startup()
        {
            start = get();
            change = new float[start.Length];
            float sq = 0;
            for (int k = 0; k < start.Length; k++)
            {
                float c = relative ? endArg[k] : endArg[k] - start[k];
                if (wrap) c = (c % 360 + 540) % 360 - 180;
                change[k] = c;
                sq += c * c;
            }
            if (speedBased) duration = duration > 0 ? MathF.Sqrt(sq) / duration : 0;
        }

        internal override void Advance(float t)
        {
            int n = Math.Max(loops, 1);
            bool done = duration <= 0 || (loops >= 0 && t >= duration * n);
            int i = done ? n - 1 : (int)(t / duration);
            float f = done ? 1 : (t - i * duration) / duration;
            if (loopType == LoopType.Yoyo && i % 2 == 1) f = 1 - f;
            float e = curve != null ? curve.Evaluate(f) : EaseMath.Eval(ease, f);
            float b = loopType == LoopType.Incremental ? i : 0;
            var v = new float[start.Length];
            for (int k = 0; k < v.Length; k++) v[k] = start[k] + change[k] * (b + e);
            set(v);
            onUpdate?.Invoke(v, e);
            if (done) Finish();
        }
    }

    public class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Item> items = new List<Item>();

        internal Sequence() { }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.parent = this;
            items.Add(new Item { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.Full);
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal override void Advance(float t)
        {
            foreach (var it in items.ToArray())
            {
                if (killed) return;
                if (t < it.at) continue;
                if (it.tween != null)
                {
                    if (!it.tween.killed && !it.tween.complete) it.tween.Step(t - it.at);
                }
                else if (!it.fired)
                {
                    it.fired = true;
                    it.callback();
                }
            }
            if (!killed && t >= duration) Finish();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t) where T : Tween { if (t is Tweener w) w.relative = true; return t; }
        public static T SetSpeedBased<T>(this T t) where T : Tween { if (t is Tweener w) w.speedBased = true; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t is Tweener w)
            {
                w.ease = ease == Ease.Linear ? LeanTweenType.linear : LeanTweenType.easeOutQuad;
                w.curve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t is Tweener w) w.curve = animCurve;
            return t;
        }
    }

    /// <summary>
    /// Six public shortcuts exist here, unlike DOTween, which offers many more for Transform,
    /// SpriteRenderer and other components.
    /// </summary>
    public static class ShortcutExtensions
    {
        internal static float[] A(Vector3 v) { return new[] { v.x, v.y, v.z }; }
        internal static Vector3 V(float[] a) { return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0); }
        internal static float[] A(Color c) { return new[] { c.r, c.g, c.b, c.a }; }
        internal static Color C(float[] a) { return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1); }

        internal static Tweener Make(UnityEngine.Object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
        {
            return new Tweener { target = target, get = get, set = set, endArg = end, duration = duration };
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return Make(t, () => new[] { t.localPosition.x }, a => { var p = t.localPosition; p.x = a[0]; t.localPosition = p; }, new[] { endValue }, duration);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Make(t, () => new[] { t.localPosition.y }, a => { var p = t.localPosition; p.y = a[0]; t.localPosition = p; }, new[] { endValue }, duration);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, () => A(t.position), a => t.position = V(a), A(endValue), duration);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var w = Make(t, () => A(t.rotation.eulerAngles), a => t.rotation = Quaternion.Euler(V(a)), A(endValue), duration);
            w.wrap = mode == RotateMode.Fast;
            return w;
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, () => A(t.localScale), a => t.localScale = V(a), A(endValue), duration);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return Make(r, () => new[] { r.color.a }, a => { var c = r.color; c.a = a[0]; r.color = c; }, new[] { endValue }, duration);
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Only a Color overload of To exists here, unlike DOTween, which also tweens floats,
        /// vectors and other value types through To.
        /// </summary>
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return ShortcutExtensions.Make(Owner(getter), () => ShortcutExtensions.A(getter()), a => setter(ShortcutExtensions.C(a)), ShortcutExtensions.A(endValue), duration);
        }

        public static Sequence Sequence() { return new Sequence(); }

        // The Unity object a getter reads from (itself or one it captured), so the tween dies with it.
        static UnityEngine.Object Owner(Delegate d)
        {
            if (d.Target is UnityEngine.Object u) return u;
            if (d.Target == null) return null;
            foreach (var f in d.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.GetValue(d.Target) is UnityEngine.Object o) return o;
            return null;
        }
    }

    // Hidden runner: owns the live tweens and advances them by Time.deltaTime each frame.
    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner main;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (main == null)
            {
                var go = new GameObject("[TweenRunner]");
                DontDestroyOnLoad(go);
                main = go.AddComponent<TweenRunner>();
            }
            main.tweens.Add(t);
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.parent != null || t.killed || t.complete) continue;
                t.elapsed += Time.deltaTime;
                try { t.Step(t.elapsed); }
                catch (Exception e) { t.killed = true; Debug.LogError("Tween killed: " + e); }
            }
            tweens.RemoveAll(t => t.parent != null || t.killed || t.complete);
        }
    }
}
