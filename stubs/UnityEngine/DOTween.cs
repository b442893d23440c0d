// Stands in for DOTween (DG.Tweening): a small working tween engine, ticked by Engine.Frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// Only five of DOTween's eases exist in this stub; the real library offers many more.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutCubic, InOutCirc, OutBack }
    /// <summary>
    /// This stub has no Incremental loop type, which DOTween has.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Object target;
        internal bool bound, started, complete, killed, nested, relative;
        internal float duration, delay, elapsed, insertAt, overshoot = 1.70158f;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        internal float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        public float Duration() { return Full; }

        internal abstract void Startup();
        internal abstract void Apply(float fraction);

        // Top-level step: a destroyed target kills the tween silently; the delay runs first and
        // what is left of dt goes to the tween.
        internal void Update(float dt)
        {
            if (bound && target == null) { killed = true; return; }
            if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
            Goto(elapsed + dt);
        }

        internal void Goto(float time)
        {
            if (!started) { started = true; Startup(); }
            elapsed = Math.Min(time, Full);
            float fraction = 1;
            int loop = loops - 1;
            if (duration > 0 && elapsed < Full)
            {
                loop = (int)(elapsed / duration);
                fraction = Math.Clamp((elapsed - loop * duration) / duration, 0, 1);
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) fraction = 1 - fraction;
            Apply(fraction);
            if (elapsed >= Full && !complete)
            {
                complete = true;
                killed = !nested;
                if (onComplete != null) onComplete();
            }
        }

        internal void Complete()
        {
            if (killed || complete || loops < 0) return;
            delay = 0;
            Goto(Full);
        }

        internal float Eased(float x)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InOutCubic: return x < 0.5f ? 4 * x * x * x : 1 - (float)Math.Pow(2 - 2 * x, 3) / 2;
                case Ease.InOutCirc: return x < 0.5f ? (1 - MathF.Sqrt(1 - 4 * x * x)) / 2 : (MathF.Sqrt(1 - (2 - 2 * x) * (2 - 2 * x)) + 1) / 2;
                case Ease.OutBack: x -= 1; return 1 + (overshoot + 1) * x * x * x + overshoot * x * x;
                default: return -x * (x - 2);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action<Tweener> startup;
        internal Action<float> set;

        internal override void Startup() { startup(this); }

        // The eased value is exactly 1 only at the very end, so setters land on their end value.
        internal override void Apply(float fraction) { set(fraction >= 1 ? 1 : Eased(fraction)); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        float lastInsert;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastInsert, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.nested = true;
            t.insertAt = lastInsert = atPosition;
            items.Add(t);
            duration = Math.Max(duration, atPosition + t.Full);
            return this;
        }

        internal override void Startup() { }

        // Nested tweens start (capture their start values) once the sequence reaches them.
        internal override void Apply(float fraction)
        {
            float time = fraction * duration;
            foreach (Tween t in items)
                if (t.started || time >= t.insertAt) t.Goto(Math.Clamp(time - t.insertAt, 0, t.Full));
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static readonly System.Random shakeRandom = new System.Random(1);

        /// <summary>
        /// All three arguments are ignored in this stub, unlike DOTween, where Init sets recycling,
        /// safe mode and log behaviour.
        /// </summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Vec(null, false, getter, setter, endValue, duration);
        }

        // As in DOTween's safe mode, an error inside a tween or its callback kills that tween only.
        internal static void Tick(float dt)
        {
            foreach (Tween t in tweens.ToArray())
                if (!t.killed)
                    try { t.Update(dt); }
                    catch (Exception e) { t.killed = true; Engine.Report(e); }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Reset() { tweens.Clear(); }

        internal static int Kill(Object target, bool complete, bool kill)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || (object)t.target != target) continue;
                if (complete) t.Complete();
                if (kill) t.killed = true;
                count++;
            }
            return count;
        }

        static T Add<T>(T t) where T : Tween { tweens.Add(t); return t; }

        internal static Tweener Make(Object target, bool bound, float duration, Action<Tweener> startup, Action<float> set)
        {
            return Add(new Tweener { target = target, bound = bound, duration = duration, startup = startup, set = set });
        }

        // shortest: rotations in euler angles turn each axis by at most 180 degrees.
        internal static Tweener Vec(Object target, bool bound, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool shortest = false)
        {
            Vector3 a = Vector3.zero, b = end, fin = end;
            return Make(target, bound, duration, t =>
            {
                a = get();
                fin = t.relative ? a + end : end;
                b = shortest && !t.relative ? a + Wrap(end - a) : fin;
            }, e => set(e == 1 ? fin : a + (b - a) * e));
        }

        internal static Tweener Flt(Object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float a = 0, fin = end;
            return Make(target, true, duration, t => { a = get(); fin = t.relative ? a + end : end; },
                e => set(e == 1 ? fin : a + (fin - a) * e));
        }

        // Punch and shake: an offset around the start value that is zero at the end.
        internal static Tweener Wobble(Transform target, Func<Vector3> get, Action<Vector3> set, Func<float, Vector3> offset, float duration)
        {
            Vector3 a = Vector3.zero;
            Tweener tw = Make(target, true, duration, t => a = get(), e => set(e == 1 ? a : a + offset(e)));
            tw.ease = Ease.Linear;
            return tw;
        }

        internal static float Punch(float e, int vibrato, float elasticity)
        {
            float s = MathF.Sin(e * MathF.PI * vibrato) * (1 - e);
            return s < 0 ? s * elasticity : s;
        }

        internal static Vector3 Shake(float strength)
        {
            Func<float> r = () => (float)(shakeRandom.NextDouble() * 2 - 1) * strength;
            return new Vector3(r(), r(), r());
        }

        static float Wrap(float x) { return ((x % 360) + 540) % 360 - 180; }
        static Vector3 Wrap(Vector3 v) { return new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease, float overshoot = 1.70158f) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        /// <summary>
        /// This stub makes loopType required, while DOTween lets it be left out and then uses
        /// Restart.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vec(target, true, () => target.position, x => target.position = x, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.position.y, x => { Vector3 p = target.position; p.y = x; target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vec(target, true, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.localPosition.y, x => { Vector3 p = target.localPosition; p.y = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vec(target, true, () => target.rotation.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration, true);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vec(target, true, () => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration, true);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vec(target, true, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.localScale.y, x => { Vector3 s = target.localScale; s.y = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return DOTween.Wobble(target, () => target.localScale, x => target.localScale = x, e => punch * DOTween.Punch(e, vibrato, elasticity), duration);
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Quaternion start = Quaternion.identity;
            Tweener t = DOTween.Make(target, true, duration, tw => start = target.localRotation,
                e => target.localRotation = e == 1 ? start : start * Quaternion.Euler(punch * DOTween.Punch(e, vibrato, elasticity)));
            t.ease = Ease.Linear;
            return t;
        }

        /// <summary>
        /// This stub ignores vibrato, while DOTween uses it to set how many shakes happen. Here
        /// each frame takes a fresh random offset from a generator seeded with 1, not from Unity's
        /// Random.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10)
        {
            return DOTween.Wobble(target, () => target.localPosition, x => target.localPosition = x, e => DOTween.Shake(strength * (1 - e)), duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Vec(target, true, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Vec(target, true, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }

        // Image, Text and TextMeshPro are all Graphics.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Flt(target, () => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete, true); }

        public static int DOComplete(this Component target) { return DOTween.Kill(target, true, false); }
    }
}
