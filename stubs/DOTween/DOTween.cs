// Stand-in for DOTween (and DOTweenAnimation of DOTween Pro): tweens on the engine stand-in's simulated
// clock (scaled by Time.timeScale), advanced in EngineLoop.Ticked. Delay, duration, loops (-1 forever;
// Restart, Yoyo, Incremental), a few easing curves, OnComplete, Kill, Rewind, Sequence.Append. A tween
// whose target is destroyed stops without completing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Only imported by the scripts; a namespace needs a type to exist in the built assembly.
namespace DG.Tweening.Core { internal static class NamespaceMarker { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InCirc, OutCirc, OutElastic, InBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float delay, duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal bool killed, paused, completed, begun, inSequence;
        internal double pos;

        protected Tween() { DOTween.Add(this); }

        internal abstract void Begin();
        internal abstract void Apply(float frac, int loop);

        internal double Total => loops < 0 ? double.PositiveInfinity : delay + duration * Math.Max(1, loops);

        internal void Goto(double p)
        {
            pos = p;
            double local = p - delay;
            if (local < 0 || killed || completed) return;
            if (!begun) { begun = true; Begin(); }
            double total = loops < 0 ? double.PositiveInfinity : duration * Math.Max(1, loops);
            if (local >= total - 1e-9)
            {
                Apply(1, Math.Max(1, loops) - 1);
                completed = true;
                if (!inSequence) killed = true;
                try { onComplete?.Invoke(); } catch (Exception e) { Debug.LogError(e); }
                return;
            }
            int loop = (int)Math.Floor(local / duration);
            Apply((float)((local - loop * duration) / duration), loop);
        }

        internal bool TargetGone => !(target is null) && !target;
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float, int>> setup; // captures the start value, returns the writer (eased t, loop)
        Action<float, int> write;
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float, int>> setup)
        {
            this.target = target; this.duration = duration; this.setup = setup;
        }
        internal override void Begin() => write = setup();
        internal override void Apply(float frac, int loop)
        {
            if (TargetGone) { killed = true; return; }
            float t = loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - frac : frac;
            write(Curves.Evaluate(ease, t), loopType == LoopType.Incremental ? loop : 0);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<(Tween tween, double at)> items = new List<(Tween, double)>();
        internal Sequence() { ease = Ease.Linear; }
        internal override void Begin() { }
        internal override void Apply(float frac, int loop)
        {
            double local = frac * duration;
            foreach (var (t, at) in items.ToArray())
                if (local >= at && !t.killed && !t.completed)
                {
                    if (t.TargetGone) { t.killed = true; continue; }
                    t.Goto(Math.Min(local - at, t.Total));
                }
        }
    }

    public class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Ticked += Update;
            EngineLoop.ResetHook += () => tweens.Clear();
        }

        internal static void Add(Tween t) => tweens.Add(t);

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (t.inSequence || t.killed) continue;
                if (t.TargetGone) { t.killed = true; continue; }
                if (!t.paused && !t.completed) t.Goto(t.pos + dt);
            }
            tweens.RemoveAll(t => t.killed || t.inSequence);
        }

        public static Sequence Sequence() => new Sequence();
    }

    static class Curves
    {
        public static float Evaluate(Ease e, float t)
        {
            double p = t;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return (float)(1 - Math.Cos(p * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * p) - 1) / 2);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - p * p));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (p - 1) * (p - 1));
                case Ease.OutElastic:
                    return t <= 0 || t >= 1 ? t : (float)(Math.Pow(2, -10 * p) * Math.Sin((p * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                default: return 1 - (1 - t) * (1 - t); // OutQuad (DOTween's default)
            }
        }
        static float OutBounce(float x)
        {
            const float n = 7.5625f, d = 2.75f;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
            if (x < 2.5 / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
            x -= 2.625f / d; return n * x * x + 0.984375f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (t == null) return s;
            t.inSequence = true;
            s.items.Add((t, s.duration));
            s.duration += (float)(t.loops < 0 ? t.delay + t.duration : t.Total);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) => t != null && !t.killed && !t.paused && !t.completed;
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && !t.completed)
            {
                if (t.loops < 0) { if (!t.begun) { t.begun = true; t.Begin(); } t.Apply(1, 0); t.completed = true; t.onComplete?.Invoke(); }
                else t.Goto(t.Total);
            }
            t.killed = true;
        }
        // Back to the start values, paused. A killed tween is left alone (as in DOTween).
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.killed) return;
            if (t.begun && !t.TargetGone) t.Apply(0, 0);
            // includeDelay is ignored in this stub: the position always goes back to 0, so the
            // delay is played again. DOTween keeps the delay as already elapsed when includeDelay
            // is false.
            t.pos = 0; t.completed = false; t.paused = true;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end) =>
            new Tweener(target, duration, () =>
            {
                var from = get();
                var to = end(from);
                return (t, loop) => set(from + (to - from) * (t + loop));
            });

        /// <summary>
        /// snapping is ignored here and in the other move shortcuts, so values are never rounded.
        /// In DOTween, true snaps the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.position, v => target.position = v, _ => endValue);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.position, v => target.position = v, f => new Vector3(endValue, f.y, f.z));
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.position, v => target.position = v, f => new Vector3(f.x, endValue, f.z));
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.localPosition, v => target.localPosition = v, _ => endValue);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.localPosition, v => target.localPosition = v, f => new Vector3(endValue, f.y, f.z));
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            V3(target, duration, () => target.localPosition, v => target.localPosition = v, f => new Vector3(f.x, endValue, f.z));
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(target, duration, () => target.localScale, v => target.localScale = v, _ => endValue);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            V3(target, duration, () => target.localScale, v => target.localScale = v, _ => Vector3.one * endValue);

        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local) =>
            new Tweener(target, duration, () =>
            {
                Func<Quaternion> get = () => local ? target.localRotation : target.rotation;
                Action<Quaternion> set = q => { if (local) target.localRotation = q; else target.rotation = q; };
                var fromQ = get();
                var from = fromQ.eulerAngles;
                if (mode == RotateMode.Fast)
                {
                    var toQ = Quaternion.Euler(endValue);
                    return (t, loop) => set(t >= 1 ? toQ : Quaternion.Slerp(fromQ, toQ, t));
                }
                return (t, loop) => set(Quaternion.Euler(from + (endValue - from) * (t + loop)));
            });
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(target, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(target, endValue, duration, mode, true);

        static readonly System.Random rng = new System.Random(1);

        // Shakes: random offsets shrinking to nothing; the value ends where it started.
        static Tweener Shake(UnityEngine.Object target, float duration, Vector3 strength, Func<Vector3> get, Action<Vector3> set) =>
            new Tweener(target, duration, () =>
            {
                var from = get();
                return (t, loop) =>
                {
                    if (t <= 0 || t >= 1) { set(from); return; }
                    // Its own generator, so shakes don't change the game's random draws.
                    var r = new Vector3((float)rng.NextDouble() * 2 - 1, (float)rng.NextDouble() * 2 - 1, (float)rng.NextDouble() * 2 - 1);
                    set(from + Vector3.Scale(r, strength) * (1 - t));
                };
            }) { ease = Ease.Linear };
        /// <summary>
        /// vibrato, randomness and fadeOut are ignored in this stub and its overloads. Every tick
        /// draws a fresh uniform offset in each axis, scaled by strength and shrinking linearly to
        /// zero. DOTween uses vibrato and randomness to shape the shake, and lets fadeOut be turned
        /// off.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Shake(target, duration, strength, () => target.localPosition, v => target.localPosition = v);
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Shake(target, duration, strength, () => target.transform.localPosition, v => target.transform.localPosition = v);
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            Shake(target, duration, Vector3.one * strength, () => target.localScale, v => target.localScale = v);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.color.a;
                return (t, loop) => { var c = target.color; c.a = from + (endValue - from) * t; target.color = c; };
            });
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.alpha;
                return (t, loop) => target.alpha = from + (endValue - from) * t;
            });
    }

    // DOTween Pro's inspector-made animation: only its playing flag is kept.
    public class DOTweenAnimation : MonoBehaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// DOPlay only sets the flag in this stub and animates nothing. DOTween Pro's DOPlay plays
        /// the tweens set up on the component.
        /// </summary>
        public void DOPlay() => isPlaying = true;
        public void DOPause() => isPlaying = false;
    }
}
