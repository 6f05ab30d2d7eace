// Replacement for DOTween (DG.Tweening), which no registry serves: the members the game calls.
// Each tween moves its value from the value at its start (after its delay) to the end value over
// its duration, eased, as the stand-in's frames run (registered through StandIn.TweenUpdate), with
// loops (Restart, Yoyo, Incremental) and OnComplete at the end. A tween whose target is destroyed
// stops without completing; DOKill stops a target's tweens, setting their end values first when
// asked to complete them.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad, InOutQuad, OutCubic, InOutCubic, InOutCirc }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal Action startup;        // reads the start value
        internal Action<float> apply;   // sets the value: 0 start, 1 end, k + x in the k-th incremental loop
        float waited;
        float elapsed;
        bool started;
        internal bool active = true;

        internal void Update(float dt)
        {
            if (waited < delay)
            {
                waited += dt;
                if (waited < delay) return;
                dt = waited - delay;
            }
            if (!started) { started = true; startup(); }
            elapsed += dt;
            if (loops > 0 && elapsed >= duration * loops) { Complete(); return; }
            if (duration <= 0) { apply(1); return; }
            int loop = (int)Math.Floor(elapsed / duration);
            Set(loop, (elapsed - loop * duration) / duration);
        }

        void Set(int loop, float fraction)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) apply(Easing.Apply(ease, 1 - fraction));
            else if (loopType == LoopType.Incremental) apply(loop + Easing.Apply(ease, fraction));
            else apply(Easing.Apply(ease, fraction));
        }

        /// <summary>Stops the tween, first setting its end value when complete is set.</summary>
        internal void Kill(bool complete)
        {
            if (complete && active)
            {
                if (!started) { started = true; startup(); }
                Complete();
            }
            active = false;
        }

        void Complete()
        {
            Set(Math.Max(loops, 1) - 1, 1);
            active = false;
            if (onComplete != null) onComplete();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            StandIn.TweenUpdate = Step;
            StandIn.TweenReset = () => tweens.Clear();
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target)) { t.Kill(complete); killed++; }
            }
            return killed;
        }

        static void Step(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && !ReferenceEquals(t.target, null) && t.target == null) t.active = false; // target destroyed
                if (t.active)
                {
                    try { t.Update(dt); }
                    catch (Exception e) { t.active = false; UnityEngine.Debug.LogException(e); }
                }
                if (!t.active) tweens.Remove(t);
            }
        }

    }

    static class Easing
    {
        internal static float Apply(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.OutCubic: { float u = t - 1; return u * u * u + 1; }
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;
                case Ease.InOutCirc: return t < 0.5f ? -0.5f * ((float)Math.Sqrt(1 - 4 * t * t) - 1) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1);
                default: return -t * (t - 2); // OutQuad, DOTween's default
            }
        }
    }

    /// <summary>Settings to give several tweens with SetAs.</summary>
    public class TweenParams
    {
        internal float delay;
        internal Ease ease = Ease.Unset;
        internal TweenCallback onComplete;

        public TweenParams SetDelay(float delay) { this.delay = delay; return this; }
        public TweenParams SetEase(Ease ease, float? overshootOrAmplitude = null, float? period = null) { this.ease = ease; return this; }
        public TweenParams OnComplete(TweenCallback action) { onComplete = action; return this; }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }

        /// <summary>Takes the delay, ease and OnComplete of tweenParams as they are now.</summary>
        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            t.delay = tweenParams.delay;
            t.ease = tweenParams.ease == Ease.Unset ? Ease.OutQuad : tweenParams.ease;
            t.onComplete = tweenParams.onComplete;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<T1, T2, TOptions> Create<T1, T2, TOptions>(UnityEngine.Object target, float duration, Action startup, Action<float> apply) where TOptions : struct
        {
            var t = new TweenerCore<T1, T2, TOptions>();
            t.target = target;
            t.duration = duration;
            t.startup = startup;
            t.apply = apply;
            return DOTween.Add(t);
        }

        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        static Vector3 Snap(Vector3 v, bool snapping) { return new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping)); }

        /// <summary>Stops the target's tweens (completing them first when complete is set); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition,
                f => target.localPosition = Snap(Vector3.LerpUnclamped(from, endValue, f), snapping));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition.x, f =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(Snap(from + (endValue - from) * f, snapping), p.y, p.z);
            });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition.y, f =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, Snap(from + (endValue - from) * f, snapping), p.z);
            });
        }

        /// <summary>Moves through the waypoints, starting from where the target is, at an even speed.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathType, pathMode, resolution and gizmoColor are ignored, so the target always
            // moves along straight segments between the waypoints. DOTween, by contrast, curves
            // through them with CatmullRom.
            var points = new List<Vector3>();
            return Create<Vector3, Path, PathOptions>(target, duration, () =>
            {
                points.Clear();
                points.Add(target.localPosition);
                points.AddRange(path);
            }, f => target.localPosition = PointAt(points, f));
        }

        static Vector3 PointAt(List<Vector3> points, float f)
        {
            float total = 0;
            for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
            float left = Mathf.Clamp01(f) * total;
            for (int i = 1; i < points.Count; i++)
            {
                float d = Vector3.Distance(points[i - 1], points[i]);
                if (left <= d && d > 0) return Vector3.LerpUnclamped(points[i - 1], points[i], left / d);
                left -= d;
            }
            return points[points.Count - 1];
        }

        /// <summary>Fast: the shortest way to the end angles.</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Only Fast changes the end angles. Every other mode lerps the Euler angles from the
            // current ones straight to endValue. This differs from DOTween for WorldAxisAdd and
            // LocalAxisAdd, where endValue is added to the current rotation instead of being
            // reached as absolute angles.
            Vector3 from = Vector3.zero, to = endValue;
            return Create<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                from = target.localEulerAngles;
                if (mode == RotateMode.Fast) to = new Vector3(from.x + Delta(from.x, endValue.x), from.y + Delta(from.y, endValue.y), from.z + Delta(from.z, endValue.z));
            }, f => target.localEulerAngles = Vector3.LerpUnclamped(from, to, f));
        }

        static float Delta(float from, float to)
        {
            float d = Mathf.Repeat(to - from, 360f);
            return d > 180f ? d - 360f : d;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Create<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localScale,
                f => target.localScale = Vector3.LerpUnclamped(from, endValue, f));
        }

        internal static TweenerCore<Color, Color, ColorOptions> DOColor(Graphic target, Color endValue, float duration)
        {
            Color from = Color.white;
            return Create<Color, Color, ColorOptions>(target, duration, () => from = target.color,
                f => target.color = Color.LerpUnclamped(from, endValue, f));
        }
    }

    /// <summary>DOTween's UI module.</summary>
    public static class ShortcutExtensions46
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
        {
            return ShortcutExtensions.DOColor(target, endValue, duration);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct QuaternionOptions { }
    public struct ColorOptions { }
    public struct PathOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path { }
}
