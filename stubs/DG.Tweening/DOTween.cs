// Stand-in for DOTween (DG.Tweening): tweens run on the engine's frame clock, reach their end value after
// delay + duration and then call their callbacks. Every ease is taken as linear: only the end value counts here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InCirc, OutCirc, InOutCirc, InBack, OutBack, InOutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration, position, waited;
        internal bool playing = true, backwards, autoKill = true, killed, started, unscaled, relative;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onStart, onUpdate;

        internal abstract void Init();
        internal abstract void Apply(float t);

        internal void Tick(float scaled, float unscaledStep)
        {
            if (killed || !playing) return;
            float d = unscaled ? unscaledStep : scaled;
            if (waited < delay)
            {
                waited += d;
                if (waited < delay) return;
                d = waited - delay;
            }
            if (!started)
            {
                started = true;
                Init();
                onStart?.Invoke();
            }
            position = Mathf.Clamp(position + (backwards ? -d : d), 0f, duration);
            Apply(duration <= 0f ? (backwards ? 0f : 1f) : position / duration);
            onUpdate?.Invoke();
            if (backwards && position <= 0f) { playing = false; return; }
            if (backwards || position < duration) return;
            loopsDone++;
            if (loops < 0 || loopsDone < loops)
            {
                if (loopType == LoopType.Yoyo) { backwards = true; playing = true; Tween self = this; DOTween.yoyo.Add(self); }
                else position = 0f;
                return;
            }
            playing = false;
            onComplete?.Invoke();
            if (autoKill) Kill();
        }
        internal void Kill() { killed = true; DOTween.tweens.Remove(this); }
    }

    public class Tweener : Tween
    {
        private readonly Action init;
        private readonly Action<float> apply;
        internal Tweener(Action init, Action<float> apply) { this.init = init; this.apply = apply; }
        internal override void Init() { init(); }
        internal override void Apply(float t) { apply(t); }
    }

    public sealed class Sequence : Tween
    {
        /// <summary>
        /// Empty here: this Sequence has no Append and zero duration, so it completes on its first
        /// tick, whereas a DOTween Sequence plays the tweens added to it.
        /// </summary>
        internal override void Init() { }
        internal override void Apply(float t) { }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        internal static readonly List<Tween> yoyo = new List<Tween>();
        private static bool hooked;

        private static void Tick(float scaled, float unscaled)
        {
            foreach (Tween t in tweens.ToArray()) t.Tick(scaled, unscaled);
            // Because backwards is cleared after the same tick, a Yoyo loop here never plays back:
            // the tween stays at its end value and finishes one tick later per remaining loop,
            // while DOTween runs every second loop in reverse.
            foreach (Tween t in yoyo) t.backwards = false;
            yoyo.Clear();
        }

        internal static T Add<T>(T tween, object target, float duration) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                Engine.Ticked += Tick;
                Engine.Resetting += () => { tweens.Clear(); yoyo.Clear(); hooked = false; };
            }
            tween.target = target;
            tween.duration = duration;
            tweens.Add(tween);
            return tween;
        }
        internal static IEnumerable<Tween> Of(object target) { return tweens.Where(t => t.target == target).ToArray(); }

        /// <summary>A tween from the getter's value to endValue, handed to the setter.</summary>
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            T start = default(T), end = endValue;
            Tweener tw = null;
            tw = new Tweener(() => { start = getter(); if (tw.relative) end = add(start, endValue); }, t => setter(lerp(start, end, t)));
            return Add(tw, target, duration);
        }
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(setter.Target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(setter.Target, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b);
        }
        public static Sequence Sequence() { return Add(new Sequence(), null, 0f); }
        public static int Kill(object target, bool complete = false) { return ShortcutExtensions.Kill(target, complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = !t.killed; return t; }
        /// <summary>
        /// With complete set, this stub only applies the end value and kills the tween; DOTween
        /// completes the tween, which also runs its OnComplete callback.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) { if (complete) t.Apply(1f); t.Kill(); }
    }

    /// <summary>The DO... shortcuts on Unity objects, and the calls on all the tweens of a target.</summary>
    public static class ShortcutExtensions
    {
        private static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            return DOTween.Make<Vector3>(target, () => get(), v => set(v), end, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }
        private static Tweener F(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return DOTween.Make<float>(target, () => get(), v => set(v), end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }
        private static Tweener C(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            return DOTween.Make<Color>(target, () => get(), v => set(v), end, duration, Color.Lerp, (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration) { return DOScale(t, new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return V3(t, () => t.localScale, v => t.localScale = v, endValue, duration); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) { return F(t, () => t.localScale.y, v => t.localScale = new Vector3(t.localScale.x, v, t.localScale.z), endValue, duration); }
        /// <summary>
        /// The snapping argument is ignored here and in the other DO shortcuts; DOTween rounds the
        /// values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return F(t, () => t.localPosition.x, v => t.localPosition = new Vector3(v, t.localPosition.y, t.localPosition.z), endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return F(t, () => t.localPosition.y, v => t.localPosition = new Vector3(t.localPosition.x, v, t.localPosition.z), endValue, duration); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return V3(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration); }
        /// <summary>Shakes and ends where it began (the shake itself is not drawn).</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default(Vector3);
            return DOTween.Add(new Tweener(() => start = t.localPosition, k => t.localPosition = start), t, duration);
        }
        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) { return F(t, () => t.anchoredPosition.x, v => t.anchoredPosition = new Vector2(v, t.anchoredPosition.y), endValue, duration); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) { return F(t, () => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), endValue, duration); }
        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) { return V3(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration); }
        public static Tweener DOColor(this UnityEngine.UI.Graphic g, Color endValue, float duration) { return C(g, () => g.color, v => g.color = v, endValue, duration); }
        public static Tweener DOFade(this UnityEngine.UI.Graphic g, float endValue, float duration) { return F(g, () => g.color.a, v => g.color = new Color(g.color.r, g.color.g, g.color.b, v), endValue, duration); }
        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) { return F(g, () => g.alpha, v => g.alpha = v, endValue, duration); }
        public static Tweener DOFillAmount(this UnityEngine.UI.Image i, float endValue, float duration) { return F(i, () => i.fillAmount, v => i.fillAmount = v, Mathf.Clamp01(endValue), duration); }

        private static IEnumerable<Tween> On(Component c)
        {
            IEnumerable<Tween> found = DOTween.Of(c);
            if (c is Transform) found = found.Concat(c.gameObject.GetComponents<Component>().Where(x => !(x is Transform)).SelectMany(DOTween.Of));
            return found.ToArray();
        }
        public static int DOPlayForward(this Component target)
        {
            Tween[] all = On(target).ToArray();
            foreach (Tween t in all) { t.backwards = false; t.playing = true; }
            return all.Length;
        }
        public static int DOPlayBackwards(this Component target)
        {
            Tween[] all = On(target).ToArray();
            foreach (Tween t in all) { t.backwards = true; t.playing = t.started; }
            return all.Length;
        }
        public static int DOPlay(this Component target) { return On(target).Count(t => t.playing = true); }
        public static int DOPause(this Component target) { return On(target).Count(t => !(t.playing = false)); }
        public static int DORestart(this Component target, bool includeDelay = true)
        {
            Tween[] all = On(target).ToArray();
            foreach (Tween t in all) { t.position = 0f; t.waited = includeDelay ? 0f : t.delay; t.backwards = false; t.playing = true; }
            return all.Length;
        }
        public static int DOKill(this Component target, bool complete = false) { return Kill(target, complete); }
        internal static int Kill(object target, bool complete)
        {
            Tween[] all = (target is Component c ? On(c) : DOTween.Of(target)).ToArray();
            foreach (Tween t in all) t.Kill(complete);
            return all.Length;
        }
    }
}
