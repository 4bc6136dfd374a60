// Replacement of DOTween (DG.Tweening): DOTween, DOVirtual, the chained settings and the shortcut extensions on
// Transform, Camera, Material and the UI (Image, Text, CanvasGroup) that the game calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p);
        }

        // Tweens only the alpha of a color.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return To(() => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration);
        }

        // True while a tween with this target or id is alive (in its delay too); the game never asks for playing only.
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return With(targetOrId).Count > 0;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> list = With(targetOrId);
            foreach (Tween t in list)
                t.Kill(complete);
            return list.Count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            List<Tween> list = With(targetOrId).FindAll(t => t.loops >= 0 && !t.complete);
            foreach (Tween t in list)
                t.Complete();
            return list.Count;
        }

        private static List<Tween> With(object targetOrId)
        {
            return targetOrId == null ? new List<Tween>()
                : TweenManager.tweens.FindAll(t => Equals(targetOrId, t.target) || Equals(targetOrId, t.id));
        }
    }

    public static class DOVirtual
    {
        // Calls back after delay seconds (unscaled unless ignoreTimeScale is false); an OnComplete added runs too.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tween t = DOTween.To(() => 0f, x => { }, 0f, delay);
            t.onStepComplete = callback;
            t.unscaled = ignoreTimeScale;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.easeOvershootOrAmplitude = overshoot;
            return t.SetEase(ease);
        }

        // -1 loops forever.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.startupDone)
                t.delay = delay;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        // Every update type runs on the host's frame (whose step is the fixed step).
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            return t.SetUpdate(isIndependentUpdate);
        }

        public static T From<T>(this T t) where T : Tweener
        {
            if (!t.startupDone)
                t.SetFrom();
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(() => target.position, v => target.position = v, endValue, duration, snapping, target);
        }

        /// <summary>
        /// DOMoveX, DOMoveY and DOLocalMoveY take no snapping argument in this stub, while
        /// DOTween's versions end with an optional snapping flag.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(() => target.position, v => target.position = v, 0, endValue, duration, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(() => target.position, v => target.position = v, 1, endValue, duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(() => target.localPosition, v => target.localPosition = v, endValue, duration, snapping, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(() => target.localPosition, v => target.localPosition = v, 1, endValue, duration, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Move(() => target.localScale, v => target.localScale = v, endValue, duration, false, target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new RotateTweener(() => target.rotation, q => target.rotation = q, endValue, duration, mode, false).SetTarget(target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new RotateTweener(() => target.localRotation, q => target.localRotation = q, endValue, duration, mode, false).SetTarget(target);
        }

        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new RotateTweener(() => target.rotation, q => target.rotation = q, byValue, duration, mode, true).SetTarget(target);
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new RotateTweener(() => target.localRotation, q => target.localRotation = q, byValue, duration, mode, true).SetTarget(target);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(() => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity, target);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(() => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), punch, duration, vibrato, elasticity, target);
        }

        // Random offsets of strength (fading out if asked), each roughly opposite the last, then the start.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            int count = Math.Max((int)(vibrato * duration), 2);
            float decay = strength / count;
            float angle = UnityEngine.Random.Range(0f, 360f);
            Vector3[] offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                if (i > 0)
                    angle = angle - 180f + UnityEngine.Random.Range(-randomness, randomness);
                double rad = angle * Math.PI / 180.0;
                Vector3 v = new Vector3(strength * (float)Math.Cos(rad), strength * (float)Math.Sin(rad), 0f);
                offsets[i] = Quaternion.AngleAxis(UnityEngine.Random.Range(-randomness, randomness), Vector3.up) * v;
                if (fadeOut)
                    strength -= decay;
            }
            return new PathTweener(() => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), offsets, Durations(count, duration, fadeOut), duration).SetTarget(target);
        }

        // Eased as a whole (OutQuad unless set): x and z straight to the end, y rising by jumpPower and back numJumps
        // times, plus the climb to the end's y.
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // This stub returns one Tweener that works out the whole arc itself and has no
            // snapping flag, while DOTween's DOLocalJump builds and returns a Sequence and takes
            // an optional snapping flag.
            int jumps = Math.Max(numJumps, 1);
            return new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v, endValue, duration, (a, b, p) =>
            {
                float u = p * jumps * 2f;
                int half = Math.Min((int)u, jumps * 2 - 1);
                float h = half % 2 == 0 ? u - half : 1f - (u - half);
                float y = a.y + jumpPower * EaseManager.Evaluate(Ease.OutQuad, h, 1f, 0f, 0f)
                    + (b.y - a.y) * EaseManager.Evaluate(Ease.OutQuad, p, 1f, 0f, 0f);
                return new Vector3(a.x + (b.x - a.x) * p, y, a.z + (b.z - a.z) * p);
            }).SetTarget(target);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.To(() => target.orthographicSize, x => target.orthographicSize = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }

        // Kill or complete every tween whose target (or id) is this object.
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }

        private static Tweener Move(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 endValue, float duration, bool snapping, object target)
        {
            DOSetter<Vector3> setter = snapping ? v => set(new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z))) : set;
            return new ValueTweener<Vector3>(get, setter, endValue, duration, Vector3.LerpUnclamped).SetTarget(target);
        }

        // One axis of a vector; the other axes keep their current values.
        private static Tweener Axis(DOGetter<Vector3> get, DOSetter<Vector3> set, int axis, float endValue, float duration, object target)
        {
            return DOTween.To(() => get()[axis], x =>
            {
                Vector3 v = get();
                v[axis] = x;
                set(v);
            }, endValue, duration).SetTarget(target);
        }

        // Stretches lengthen along the path so that their durations add up to duration.
        private static float[] Durations(int count, float duration, bool lengthening)
        {
            float[] durations = new float[count];
            float sum = 0f;
            for (int i = 0; i < count; i++)
                sum += durations[i] = lengthening ? duration * (i + 1) / count : duration / count;
            for (int i = 0; i < count; i++)
                durations[i] *= duration / sum;
            return durations;
        }

        // Out to punch, back past the start by up to elasticity of it, and so on, shrinking, to the start.
        private static Tweener Punch(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity, object target)
        {
            elasticity = Mathf.Clamp01(elasticity);
            float strength = punch.magnitude;
            int count = Math.Max((int)(vibrato * duration), 2);
            float decay = strength / count;
            Vector3[] offsets = new Vector3[count];
            for (int i = 0; i < count - 1; i++)
            {
                offsets[i] = i == 0 ? punch : i % 2 != 0 ? -Vector3.ClampMagnitude(punch, strength * elasticity) : Vector3.ClampMagnitude(punch, strength);
                strength -= decay;
            }
            return new PathTweener(get, set, offsets, Durations(count, duration, true), duration).SetTarget(target);
        }
    }
}
