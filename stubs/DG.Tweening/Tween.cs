// Replacement of DOTween (DG.Tweening): Tween, Tweener and the ease curves. Tweens advance on the host's
// player loop (Host.FrameTick) by Time.deltaTime, or Time.unscaledDeltaTime after SetUpdate(true); a tween whose
// target is a destroyed UnityEngine.Object is killed; Host.Resetting drops them all.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases are defined, in an order of their own, so their numeric values differ from
    /// DOTween's Ease enum, which holds many more, Linear among them.
    /// </summary>
    public enum Ease { InOutSine, OutQuad, InOutQuad, OutQuart, InQuint, OutQuint, InOutQuint, InOutCirc, OutElastic, InBack, OutBack, InOutBack, OutBounce }

    /// <summary>
    /// Has no Incremental, which DOTween's LoopType also offers.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>
    /// Only Fixed is defined; DOTween's UpdateType also has Normal, Late and Manual.
    /// </summary>
    public enum UpdateType { Fixed }

    public abstract class Tween
    {
        public float easeOvershootOrAmplitude = 1.70158f;
        public float easePeriod;
        public object target;
        public object id;

        internal Ease ease = Ease.OutQuad;
        internal LoopType loopType;
        internal int loops = 1;
        internal float duration, delay, elapsedDelay, position;
        internal bool active = true, unscaled;
        internal bool startupDone, playedOnce, complete;
        internal TweenCallback onStart, onStepComplete, onComplete, onKill;

        internal Tween()
        {
            TweenManager.tweens.Add(this);
        }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        // Reads the start values (when the tween starts, after its delay).
        internal abstract void Startup();

        // Sets the value at `time` into the current loop (time already mirrored on a yoyo's way back).
        internal abstract void Apply(float time);

        internal float Eased(float time)
        {
            return duration > 0f ? EaseManager.Evaluate(ease, time, duration, easeOvershootOrAmplitude, easePeriod) : 1f;
        }

        public void Kill(bool complete = false)
        {
            if (!active)
                return;
            if (complete)
            {
                Complete();
                if (!active)
                    return;
            }
            active = false;
            TweenManager.tweens.Remove(this);
            Call(onKill);
        }

        // Goes to the end (not for infinite loops), runs OnStepComplete/OnComplete and kills.
        public void Complete()
        {
            if (!active || loops < 0 || complete)
                return;
            Goto(FullDuration, false);
            Kill();
        }

        internal void Advance(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                    return;
                dt = elapsedDelay - delay;
            }
            Goto(position + dt, true);
            if (complete)
                Kill();
        }

        // OnStart only fires on a real update, not when completed by a call (as in DOTween).
        internal void Goto(float to, bool update)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (update && !playedOnce)
            {
                playedOnce = true;
                Call(onStart);
                if (!active)
                    return;
            }
            position = Math.Min(to, FullDuration);
            complete = duration <= 0f || position >= FullDuration;
            int loop = complete ? Math.Max(loops, 1) - 1 : (int)(position / duration);
            float time = complete ? duration : position - loop * duration;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - time : time);
            // Only DOVirtual.DelayedCall sets onStepComplete, and it never loops: it runs once, before OnComplete.
            if (complete && active)
            {
                Call(onStepComplete);
                if (active)
                    Call(onComplete);
            }
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>
    /// SetFrom is empty in this base and only ValueTweener overrides it, so From() leaves the
    /// rotate, punch and shake tweens unchanged, while in DOTween DORotate(...).From() starts from
    /// the given rotation.
    /// </summary>
    public abstract class Tweener : Tween
    {
        // From(): the given end value becomes the start, set at once; the current value becomes the end.
        internal virtual void SetFrom() { }
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T start, end;
        private bool startSet;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            end = endValue;
            this.duration = duration;
        }

        internal override void Startup()
        {
            if (!startSet)
                start = getter();
        }

        internal override void Apply(float time) { setter(lerp(start, end, Eased(time))); }

        internal override void SetFrom()
        {
            start = end;
            end = getter();
            startSet = true;
            setter(start);
        }
    }

    // DORotate/DOLocalRotate and (blend) the additive DOBlendable...RotateBy, which turns its target by the change
    // since the last update, so it adds up with other rotations.
    internal sealed class RotateTweener : Tweener
    {
        private readonly DOGetter<Quaternion> getter;
        private readonly DOSetter<Quaternion> setter;
        private readonly RotateMode mode;
        private readonly bool blend;
        private readonly Vector3 end;
        private Vector3 startEuler, change;
        private Quaternion startRot, last;

        internal RotateTweener(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode, bool blend)
        {
            this.getter = getter;
            this.setter = setter;
            this.mode = mode;
            this.blend = blend;
            end = endValue;
            this.duration = duration;
            if (blend)
                SetStart(getter());
        }

        private void SetStart(Quaternion q)
        {
            startRot = last = q;
            startEuler = q.eulerAngles;
        }

        internal override void Startup()
        {
            if (!blend)
                SetStart(getter());
            change = mode == RotateMode.FastBeyond360 && !blend ? end - startEuler : end;
            if (mode == RotateMode.Fast && !blend)
                for (int i = 0; i < 3; i++)
                {
                    float c = (end[i] > 360f ? end[i] % 360f : end[i]) - startEuler[i];
                    float abs = Math.Abs(c);
                    change[i] = abs > 180f ? (c > 0f ? abs - 360f : 360f - abs) : c;
                }
        }

        internal override void Apply(float time)
        {
            Vector3 e = change * Eased(time);
            Quaternion q = mode == RotateMode.WorldAxisAdd ? Quaternion.Euler(e) * startRot
                : mode == RotateMode.LocalAxisAdd ? startRot * Quaternion.Euler(e)
                : Quaternion.Euler(startEuler + e);
            if (blend)
            {
                Quaternion diff = q * Quaternion.Inverse(last);
                last = q;
                q = diff * getter();
            }
            setter(q);
        }
    }

    // Punch and shake: a path of offsets from the start value, each stretch with its own duration and ease.
    internal sealed class PathTweener : Tweener
    {
        private readonly DOGetter<Vector3> getter;
        private readonly DOSetter<Vector3> setter;
        private readonly Vector3[] offsets;
        private readonly float[] durations;
        private Vector3 start;

        internal PathTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] offsets, float[] durations, float duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.offsets = offsets;
            this.durations = durations;
            this.duration = duration;
        }

        internal override void Startup() { start = getter(); }

        internal override void Apply(float time)
        {
            int i = 0;
            float from = 0f;
            while (i < offsets.Length - 1 && time > from + durations[i])
                from += durations[i++];
            Vector3 a = i == 0 ? Vector3.zero : offsets[i - 1];
            float p = durations[i] > 0f ? EaseManager.Evaluate(ease, time - from, durations[i], easeOvershootOrAmplitude, easePeriod) : 1f;
            setter(start + a + (offsets[i] - a) * p);
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Host.FrameTick += Update;
            Host.Resetting += Reset;
        }

        private static void Reset()
        {
            foreach (Tween t in tweens)
                t.active = false;
            tweens.Clear();
        }

        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                    continue;
                UnityEngine.Object o = t.target as UnityEngine.Object;
                if ((object)o != null && o == null)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Tween killed after an error: " + e);
                    t.Kill();
                }
            }
        }
    }

    // DOTween's ease curves (time, duration, overshoot or amplitude, period), for the eases the game uses.
    internal static class EaseManager
    {
        internal static float Evaluate(Ease ease, float t, float d, float s, float period)
        {
            switch (ease)
            {
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t / d) - 1f);
                case Ease.InOutQuad:
                    t /= d * 0.5f;
                    if (t < 1f)
                        return 0.5f * t * t;
                    t -= 1f;
                    return -0.5f * (t * (t - 2f) - 1f);
                case Ease.OutQuart:
                    t = t / d - 1f;
                    return -(t * t * t * t - 1f);
                case Ease.InQuint:
                    t /= d;
                    return t * t * t * t * t;
                case Ease.OutQuint:
                    t = t / d - 1f;
                    return t * t * t * t * t + 1f;
                case Ease.InOutQuint:
                    t /= d * 0.5f;
                    if (t < 1f)
                        return 0.5f * t * t * t * t * t;
                    t -= 2f;
                    return 0.5f * (t * t * t * t * t + 2f);
                case Ease.InOutCirc:
                    t /= d * 0.5f;
                    if (t < 1f)
                        return -0.5f * ((float)Math.Sqrt(1f - t * t) - 1f);
                    t -= 2f;
                    return 0.5f * ((float)Math.Sqrt(1f - t * t) + 1f);
                case Ease.OutElastic:
                    if (t == 0f)
                        return 0f;
                    t /= d;
                    if (t == 1f)
                        return 1f;
                    if (period == 0f)
                        period = d * 0.3f;
                    float shift;
                    if (s < 1f)
                    {
                        s = 1f;
                        shift = period / 4f;
                    }
                    else
                        shift = period / (2f * (float)Math.PI) * (float)Math.Asin(1f / s);
                    return s * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - shift) * (2f * Math.PI) / period) + 1f;
                case Ease.InBack:
                    t /= d;
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    t = t / d - 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t /= d * 0.5f;
                    if (t < 1f)
                        return 0.5f * (t * t * ((s + 1f) * t - s));
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                case Ease.OutBounce:
                    t /= d;
                    if (t < 1f / 2.75f)
                        return 7.5625f * t * t;
                    if (t < 2f / 2.75f)
                        return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f)
                        return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                default:
                    t /= d;
                    return -t * (t - 2f);
            }
        }
    }
}
