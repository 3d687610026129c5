/*
 * Wraps LeanTween tweens behind a chainable handle and lets a serialized description pick and run
 * one of several GameObject tweens. Tween.Play reads its type, duration and easing, pulls the
 * values it needs from string key/value pairs through a per-instance cache, and calls a static
 * helper. Each helper either applies the target value at once when the duration is under
 * Mathf.Epsilon and returns the shared, already-finished handle, or starts a LeanTween tween and
 * wraps its descriptor in a new TweenHandle with the easing set. The handle hooks LeanTween's
 * completion callback to clear its running flag and fire queued OnComplete actions, and Wait polls
 * that flag each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.Utility {
    /// <summary>
    /// The running flag starts true only when the handle is built around a LeanTween descriptor;
    /// the parameterless constructor clears it, so such a handle counts as already finished and its
    /// Wait coroutine ends at once.
    /// </summary>
    public class TweenHandle {
        
        /// <summary>
        /// Shared by every helper that finishes instantly. It has no descriptor, so Cancel,
        /// OnUpdate and Ease do nothing on it, and OnComplete runs each action immediately.
        /// </summary>
        public static TweenHandle TweenHandleInstant = new TweenHandle();
        
        private LTDescr _desc;
        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check; actions are
        /// combined onto it with +=.
        /// </summary>
        private Action onCompleteDelegate = delegate { };
        /// <summary>
        /// True until LeanTween reports completion or Cancel stops the tween; the parameterless
        /// constructor overrides this initial value with false.
        /// </summary>
        private bool isRunning = true;
        
        public TweenHandle() {
            this.isRunning = false;
        }
        
        public TweenHandle(LTDescr desc) {
            this._desc = desc;
            // Routes LeanTween's completion through HandleCompletion, so the running flag and the
            // queued actions are handled in one place.
            this._desc.setOnComplete(HandleCompletion);
        }

        /// <summary>
        /// Clears isRunning, so Wait ends; the OnComplete actions do not run.
        /// </summary>
        public TweenHandle Cancel() {
            // Without a descriptor there is nothing to stop, and the running flag is left as it
            // is.
            if (_desc != null) {
                _desc.cancel();
                this.isRunning = false;
            }
            
            return this;
        }
        
        /// <summary>
        /// Execute an Action as soon as OnStart is called
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <returns>This handle, for chaining.</returns>
        public TweenHandle OnStart(Action action) {
            action();
            return this;
        }

        /// <summary>
        /// Registers a callback to be executed when the tween completes. If there is no
        /// underlying tween, completion is handled immediately.
        /// </summary>
        /// <param name="action">The callback action to execute upon the tween's completion.</param>
        /// <returns>Returns the TweenHandle instance to enable method chaining.</returns>
        public TweenHandle OnComplete(Action action) {
            onCompleteDelegate += action;
            // With no descriptor, completion counts as already reached, so the action runs now,
            // during this call, and the delegate is emptied again; this keeps the shared instant
            // handle from piling up actions between callers.
            if (_desc == null) {
                HandleCompletion();
            }
            
            return this;
        }
        
        /// <summary>
        /// Sets the delegate called on each update of the tween.
        /// </summary>
        /// <param name="action">The update callback.</param>
        public TweenHandle OnUpdate(Action action) {
            if (_desc != null) {
                _desc.setOnUpdate(action);
            }
            
            return this;
        }

        /// <summary>
        /// Sets the delegate called on each update of the tween with the current value.
        /// </summary>
        /// <param name="action">The update callback.</param>
        public TweenHandle OnUpdate(Action<float> action) {
            if (_desc != null) {
                _desc.setOnUpdate(action);
            }
            
            return this;
        }
        
        /// <summary>
        /// Sets the delegate called on each update of the tween with the current color.
        /// </summary>
        /// <param name="action">The update callback.</param>
        public TweenHandle OnUpdate(Action<Color> action) {
            if (_desc != null) {
                _desc.setOnUpdate(action);
            }
            
            return this;
        }

        /// <summary>
        /// Sets the delegate called on each update of the tween with the current vector.
        /// </summary>
        /// <param name="action">The update callback.</param>
        public TweenHandle OnUpdate(Action<Vector3> action) {
            if (_desc != null) {
                _desc.setOnUpdate(action, null);
            }

            return this;
        }

        public TweenHandle Ease(EaseType ease) {
            if (_desc != null) {
                // The EaseType is translated first; a value with no matching case falls back to
                // linear.
                _desc.setEase(LeanTweenEaseType(ease));
            }

            return this;
        }

        public TweenHandle Ease(AnimationCurve curve) {
            if (_desc != null) {
                _desc.setEase(curve);
            }
            
            return this;
        }

        public bool IsRunning() {
            return this.isRunning;
        }

        public IEnumerator Wait() {
            // Yielding null resumes the coroutine on the next frame, so the flag is checked once
            // per frame; on a handle that is not running, the loop body never runs and the
            // coroutine ends on its first step.
            while (this.IsRunning()) {
                yield return null;
            }
        }
        
        //------------------------- Helpers
        
        void HandleCompletion() {
            // The flag is cleared before the actions run, so an action that checks IsRunning or
            // Wait already sees the tween as finished. The delegate is then reset, so actions from
            // one completion are not run again by a later one.
            this.isRunning = false;
            this.onCompleteDelegate();
            this.onCompleteDelegate = delegate { };
        }

        /// <summary>
        /// Maps each EaseType to the LeanTweenType with the same curve family and direction, e.g.
        /// QuarticInOut to easeInOutQuart; any value not listed returns linear.
        /// </summary>
        static LeanTweenType LeanTweenEaseType(EaseType ease) {
            switch (ease) {
                case EaseType.Linear: 
                    return LeanTweenType.linear;
                case EaseType.QuadraticIn: 
                    return LeanTweenType.easeInQuad;
                case EaseType.QuadraticOut: 
                    return LeanTweenType.easeOutQuad;
                case EaseType.QuadraticInOut:
                    return LeanTweenType.easeInOutQuad;
                case EaseType.CubicIn: 
                    return LeanTweenType.easeInCubic;
                case EaseType.CubicOut:
                    return LeanTweenType.easeOutCubic;
                case EaseType.CubicInOut:
                    return LeanTweenType.easeInOutCubic;
                case EaseType.QuarticIn: 
                    return LeanTweenType.easeInQuart;
                case EaseType.QuarticOut:
                    return LeanTweenType.easeOutQuart;
                case EaseType.QuarticInOut:
                    return LeanTweenType.easeInOutQuart;
                case EaseType.QuinticIn: 
                    return LeanTweenType.easeInQuint;
                case EaseType.QuinticOut:
                    return LeanTweenType.easeOutQuint;
                case EaseType.QuinticInOut:
                    return LeanTweenType.easeInOutQuint;
                case EaseType.SinusoidalIn:
                    return LeanTweenType.easeInSine;
                case EaseType.SinusoidalOut:
                    return LeanTweenType.easeOutSine;
                case EaseType.SinusoidalInOut:
                    return LeanTweenType.easeInOutSine;
                case EaseType.ExponentialIn:
                    return LeanTweenType.easeInExpo;
                case EaseType.ExponentialOut:
                    return LeanTweenType.easeOutExpo;
                case EaseType.ExponentialInOut:
                    return LeanTweenType.easeInOutExpo;
                case EaseType.CircularIn:
                    return LeanTweenType.easeInCirc;
                case EaseType.CircularOut:
                    return LeanTweenType.easeOutCirc;
                case EaseType.CircularInOut:
                    return LeanTweenType.easeInOutCirc;
                case EaseType.BounceIn:
                    return LeanTweenType.easeInBounce;
                case EaseType.BounceOut:
                    return LeanTweenType.easeOutBounce;
                case EaseType.BounceInOut:
                    return LeanTweenType.easeInOutBounce;
                case EaseType.BackIn:
                    return LeanTweenType.easeInBack;
                case EaseType.BackOut:
                    return LeanTweenType.easeOutBack;
                case EaseType.BackInOut:
                    return LeanTweenType.easeInOutBack;
                case EaseType.ElasticIn:
                    return LeanTweenType.easeInElastic;
                case EaseType.ElasticOut:
                    return LeanTweenType.easeOutElastic;
                case EaseType.ElasticInOut:
                    return LeanTweenType.easeInOutElastic;
                case EaseType.Spring:
                    return LeanTweenType.easeSpring;
                case EaseType.Punch:
                    return LeanTweenType.punch;
                default:
                    return LeanTweenType.linear;
            }
        }
    }

    /// <summary>
    /// Serializable description of a single tween: a type, a duration, an easing and string
    /// key/value properties that Play parses on demand.
    /// </summary>
    [Serializable]
    public class Tween {
        /// <summary>
        /// One named argument; Value holds text that StringSerializer turns into whatever type Play
        /// asks for under that key.
        /// </summary>
        [Serializable]
        public class TweenProperty {
            public string Key;
            public string Value;
        }
        

        public TweenType TypeOfTween;
        public float Duration = 1.0f;
        public EaseType Easing;
        public TweenProperty[] Properties;

        /// <summary>
        /// Cache of parsed property values by key, filled by Prop so each property is deserialized
        /// once; once a value is cached, it is returned even if Properties changes afterwards.
        /// </summary>
        VarDictionary dict = new VarDictionary();

        // Returns a shallow copy.
        public Tween Copy() { 
            // MemberwiseClone copies references, so the copy shares both the Properties array and
            // the parsed-value cache with the original.
            return this.MemberwiseClone() as Tween;
        }

        public TweenHandle Play(GameObject go) {
            // Each case reads only the keys its helper needs; for example MoveTo reads Position
            // and Local, and FadeTo reads Alpha. A missing Local key reads as false, so Play moves
            // and rotates in world space unless Local is set, unlike the static helpers' default
            // of true. An unknown type plays nothing and returns the instant handle.
            switch (TypeOfTween) {
                case TweenType.MoveTo: return MoveTo(go, Prop<Vector3>("Position"), Duration, Easing, Prop<bool>("Local"));
                case TweenType.MoveBy: return MoveBy(go, Prop<Vector3>("Position"), Duration, Easing);
                case TweenType.RotateTo: return RotateTo(go, Prop<Vector3>("Angle"), Duration, Easing, Prop<bool>("Local"));
                case TweenType.RotateBy: return RotateBy(go, Prop<Vector3>("Angle"), Duration, Easing);
                case TweenType.ScaleTo: return ScaleTo(go, Prop<Vector3>("Scale"), Duration, Easing);
                case TweenType.ScaleBy: return ScaleBy(go, Prop<Vector3>("Scale"), Duration, Easing);
                case TweenType.AudioTo: return AudioTo(go, Prop<float>("Volume"), Duration, Easing);
                case TweenType.ColorTo: return ColorTo(go, Prop<Color>("Color"), Duration, Easing);
                case TweenType.FadeTo: return FadeTo(go, Prop<float>("Alpha"), Duration, Easing);
                default: return TweenHandle.TweenHandleInstant;
            }
        }
        
        /// <summary>
        /// Looks in the cache first, then scans Properties in order, parsing and caching the first
        /// entry whose key matches exactly. A key with no entry returns default(T), such as
        /// Vector3.zero or false, and is not cached, so it is searched again on the next call.
        /// Properties must be non-null whenever a key is not yet cached, or the loop throws.
        /// </summary>
        T Prop<T>(string key) {
            if (dict.ContainsKey(key)) {
                return dict.GetVar<T>(key);
            }
            else {
                foreach (TweenProperty prop in Properties) {
                    if (prop.Key.Equals(key)) {
                        T value = StringSerializer.Deserialize<T>( prop.Value );
                        dict.SetVar<T>(prop.Key, value);
                        return value;
                    }
                }
            }
            
            return default(T);
        }
        
        //------------------------- Static Helpers

        public static TweenHandle MoveTo(GameObject go, Vector3 position, float time = 1f, EaseType easing = EaseType.Linear, bool local = true) {
            // Durations below Mathf.Epsilon, including zero and negative ones, set the position
            // directly and return the instant handle, so a chained OnComplete runs at once.
            if (local) {
                if (time < Mathf.Epsilon) {
                    go.transform.localPosition = position;
                    return TweenHandle.TweenHandleInstant;
                }
                else {
                    return new TweenHandle(LeanTween.moveLocal(go, position, time)).Ease(easing);
                }
            }
            else {
                if (time < Mathf.Epsilon) {
                    go.transform.position = position;
                    return TweenHandle.TweenHandleInstant;
                }
                else {
                    return new TweenHandle(LeanTween.move(go, position, time)).Ease(easing);
                }
            }            
        }
        
        public static TweenHandle MoveBy(GameObject go, Vector3 position, float time = 1f, EaseType easing = EaseType.Linear) {
            // The offset is added to the current world position, and the move runs in world space;
            // e.g. at (1,0,0) with offset (0,2,0) the target is (1,2,0). The target is fixed at
            // call time.
            return MoveTo(go, go.transform.position + position, time, easing, false);
        }

        
        public static TweenHandle RotateTo(GameObject go, Vector3 angle, float time = 1f, EaseType easing = EaseType.Linear, bool local = true) {
            if (local) {
                // As in MoveTo, a near-zero duration sets the rotation from the Euler angles at
                // once.
                if (time < Mathf.Epsilon) {
                    go.transform.localRotation = Quaternion.Euler(angle);
                    return TweenHandle.TweenHandleInstant;
                }
                else {
                    return new TweenHandle(LeanTween.rotateLocal(go, angle, time)).Ease(easing);
                }
            }
            else {
                if (time < Mathf.Epsilon) {
                    go.transform.rotation = Quaternion.Euler(angle);
                    return TweenHandle.TweenHandleInstant;
                }
                else {
                    return new TweenHandle(LeanTween.rotate(go, angle, time)).Ease(easing);
                }
            }
        }

        public static TweenHandle RotateBy(GameObject go, Vector3 angle, float time = 1f, EaseType easing = EaseType.Linear) {
            // Multiplying on the right applies the offset about the object's own axes. The result
            // goes back through eulerAngles, which reports each angle in the range 0 to 360; e.g.
            // from no rotation, an offset of (0,-90,0) becomes (0,270,0).
            Quaternion rot = go.transform.rotation * Quaternion.Euler(angle);
            return RotateTo(go, rot.eulerAngles, time, easing, false);
        }

        
        public static TweenHandle ScaleTo(GameObject go, Vector3 scale, float time = 1f, EaseType easing = EaseType.Linear) {
            if (time < Mathf.Epsilon) {
                go.transform.localScale = scale;
                return TweenHandle.TweenHandleInstant;
            }
            else {
                return new TweenHandle(LeanTween.scale(go, scale, time)).Ease(easing);
            }
        }

        public static TweenHandle ScaleBy(GameObject go, Vector3 scale, float time = 1f, EaseType easing = EaseType.Linear) {
            // The offset is added, not multiplied: a localScale of (1,1,1) with offset
            // (0.5,0.5,0.5) gives (1.5,1.5,1.5).
            return ScaleTo(go, go.transform.localScale + scale, time, easing);
        }


        public static TweenHandle AudioTo(GameObject go, float volume, float time = 1f, EaseType easing = EaseType.Linear) {
            // The GameObject needs an AudioSource. The tween starts from the volume at call time
            // and writes each value straight to source.volume through the closure.
            AudioSource source = go.GetComponent<AudioSource>();
            if (time < Mathf.Epsilon) {
                source.volume = volume;
                return TweenHandle.TweenHandleInstant;
            }
            else {
                return new TweenHandle(LeanTween.value(go, v => source.volume = v, source.volume, volume, time)).Ease(easing);
            }
        }


        public static TweenHandle ColorTo(GameObject go, Color color, float time = 1f, EaseType easing = EaseType.Linear) {
            if (time < Mathf.Epsilon) {
                // A SpriteRenderer takes priority; otherwise the color of the generic Renderer's
                // material is set.
                SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null) {
                    spriteRenderer.color = color;
                }
                else {
                    go.GetComponent<Renderer>().material.color = color;
                }

                return TweenHandle.TweenHandleInstant;
            }

            return new TweenHandle(LeanTween.color(go, color, time)).Ease(easing);
        }
        
        public static TweenHandle FadeTo(GameObject go, float alpha, float time = 1f, EaseType easing = EaseType.Linear) {
            if (time < Mathf.Epsilon) {
                SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null) {
                    // Only the alpha channel is replaced; red, green and blue keep their current
                    // values.
                    var clr = spriteRenderer.color;
                    clr.a = alpha;
                    spriteRenderer.color = clr;
                }
                else {
                    var clr = go.GetComponent<Renderer>().material.color;
                    clr.a = alpha;
                    go.GetComponent<Renderer>().material.color = clr;
                }

                return TweenHandle.TweenHandleInstant;
            }

            return new TweenHandle(LeanTween.alpha(go, alpha, time)).Ease(easing);
        }
    }

}
