// Stand-in for the DOTween tweening asset: tweens advance in EngineLoop.Step by scaled time.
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
    /// Only three eases exist in this stub; DOTween has many more.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        static readonly List<Tween> Playing = new List<Tween>();

        public TweenCallback onStepComplete;
        internal TweenCallback onUpdate, onComplete;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool owned, done, killed;

        static Tween()
        {
            EngineLoop.Tick += dt =>
            {
                foreach (var t in Playing.ToArray())
                {
                    if (!t.owned && !t.done)
                    {
                        t.Run(dt);
                    }
                }
                Playing.RemoveAll(t => t.owned || t.done);
            };
            EngineLoop.OnReset += Playing.Clear;
        }

        protected Tween()
        {
            Playing.Add(this);
        }

        // Plays dt more seconds; once done, returns the time past the end.
        internal abstract float Run(float dt);
    }

    public sealed class Tweener : Tween
    {
        readonly UnityEngine.Object _target;
        readonly float _duration;
        readonly Func<Action<float>> _begin;
        Action<float> _apply;
        float _time;
        int _loop;

        // begin takes the start values and returns the setter of the value at 0..1.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            _target = target;
            _duration = duration;
            _begin = begin;
        }

        internal override float Run(float dt)
        {
            if (_target is not null && _target == null)
            {
                done = killed = true;
                return 0;
            }
            _apply ??= _begin();
            _time += dt;
            while (!done && _time >= _duration)
            {
                _apply(At(1));
                _time -= _duration;
                _loop++;
                onStepComplete?.Invoke();
                done = _duration <= 0 || (loops >= 0 && _loop >= loops);
            }
            if (!done)
            {
                _apply(At(_time / _duration));
            }
            onUpdate?.Invoke();
            if (done)
            {
                onComplete?.Invoke();
            }
            return _time;
        }

        float At(float p)
        {
            if (loopType == LoopType.Yoyo && _loop % 2 == 1)
            {
                p = 1 - p;
            }
            return ease == Ease.InQuad ? p * p : ease == Ease.OutQuad ? p * (2 - p) : p;
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> Items = new List<Tween>();
        int _index;

        /// <summary>
        /// This stub's Sequence plays its items once in order and never reads loops, ease or
        /// onUpdate. In DOTween a Sequence can loop and calls OnUpdate on each update.
        /// </summary>
        internal override float Run(float dt)
        {
            for (; _index < Items.Count; _index++)
            {
                var t = Items[_index];
                dt = t.Run(dt);
                if (t.killed || !t.done)
                {
                    done = killed = t.killed;
                    return 0;
                }
            }
            done = true;
            onComplete?.Invoke();
            return dt;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => To(null, () => getter(), x => setter(x), endValue, duration);

        internal static Tweener To(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration) => new Tweener(target, duration, () =>
        {
            float from = getter();
            return p => setter(from + (endValue - from) * p);
        });
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);

        // Swings the scale around its start vibrato times, shrinking with fadeOut; ends on the start.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut) => new Tweener(target, duration, () =>
        {
            var from = target.localScale;
            return p =>
            {
                // The randomness argument is never read, and all three axes get the same sine
                // offset, unlike DOTween, whose shake varies its direction by randomness.
                float s = p < 1 ? strength * (fadeOut ? 1 - p : 1) * MathF.Sin(MathF.PI * vibrato * p) : 0;
                target.localScale = new Vector3(from.x + s, from.y + s, from.z + s);
            };
        });
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            t.owned = true;
            s.Items.Add(t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Append(new Tweener(null, 0, () => _ => { }).OnComplete(callback));

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => Set(t, () => t.onComplete = action);

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween => Set(t, () => t.onUpdate = action);

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => Set(t, () => t.ease = ease);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween => Set(t, () => (t.loops, t.loopType) = (loops, loopType));

        static T Set<T>(T t, Action set)
        {
            set();
            return t;
        }
    }
}
