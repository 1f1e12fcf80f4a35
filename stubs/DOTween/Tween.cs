// Replacement for DOTween (DG.Tweening): tweens, tweeners, sequences, easing, loops and their settings.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// Only four of DOTween's eases exist here, and Evaluate treats any other value as OutQuad.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Takes its start value when it starts, eases it, and on its end applies the end value
    /// exactly and calls OnComplete once.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool isRelative;
        internal bool started;
        internal bool isComplete;
        internal bool killed;
        internal TweenCallback onComplete;

        internal abstract void Begin();

        internal abstract void Render(float position);

        internal float Length
        {
            get { return duration * loops; }
        }

        /// <summary>
        /// Moves to the given time; true once the tween has ended.
        /// </summary>
        internal bool Goto(float time)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed = time;
            bool done = loops >= 0 && time >= Length;
            int cycle = done ? loops - 1 : duration > 0 ? (int)(time / duration) : 0;
            float position = done || duration <= 0 ? 1 : (time - cycle * duration) / duration;
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                position = 1 - position;
            }
            Render(Evaluate(position));
            if (done && !isComplete)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
            return done;
        }

        /// <summary>
        /// Kills the tween, first moving it to its end when asked.
        /// </summary>
        internal void Finish(bool complete, bool withCallbacks)
        {
            if (complete && loops >= 0)
            {
                TweenCallback callback = onComplete;
                onComplete = withCallbacks ? callback : null;
                Goto(Length);
                onComplete = callback;
            }
            killed = true;
        }

        private float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutBack:
                    const float c1 = 1.70158f;
                    float u = t - 1;
                    return 1 + (c1 + 1) * u * u * u + c1 * u * u;
                default:
                    return t * (2 - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        private DOGetter<T> getter;
        private DOSetter<T> setter;
        private Func<T, T, float, T> lerp;
        private Func<T, T, T> add;
        private T endValue;
        private T from;
        private T to;

        public TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.add = add;
        }

        internal override void Begin()
        {
            from = getter();
            to = isRelative ? add(from, endValue) : endValue;
        }

        internal override void Render(float position)
        {
            setter(lerp(from, to, position));
        }
    }

    /// <summary>
    /// Plays its tweens on one timeline: Append after the end so far, Join with the last appended.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private List<(float at, Tween tween)> items = new List<(float at, Tween tween)>();
        private float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            lastStart = duration;
            return Insert(t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(t);
        }

        private Sequence Insert(Tween t)
        {
            DOTween.Detach(t);
            items.Add((lastStart, t));
            duration = Math.Max(duration, lastStart + t.Length);
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Render(float position)
        {
            float time = position * duration;
            foreach ((float at, Tween tween) in items.ToArray())
            {
                if (time >= at)
                {
                    tween.Goto(Math.Min(time - at, tween.Length));
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>
        /// The end becomes the start value plus the given value.
        /// </summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        /// <summary>
        /// -1 loops for ever.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// Does nothing here, because tweens run once they are added; DOTween's Play also resumes a
        /// paused tween, and this stub has no pausing.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }
}
