// Replacement for DOTween (DG.Tweening): the static entry points and the runner that moves tweens with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    /// <summary>
    /// Tweens run on a runner object made on first use and kept over scene loads; a destroyed
    /// runner takes its tweens with it.
    /// </summary>
    public static class DOTween
    {
        public static bool defaultAutoKill = true;
        private static DOTweenComponent runner;

        private class Settings : IDOTweenInit
        {
            /// <summary>
            /// Both capacity arguments are ignored here, and the same settings object is returned,
            /// while DOTween's SetCapacity sets the tweener and sequence capacities.
            /// </summary>
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
            {
                return this;
            }
        }

        public static IDOTweenInit Init()
        {
            return new Settings();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Float(null, getter, setter, endValue, duration);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>
        /// Kills the running tweens whose target is given, completing them first if asked.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            // Only a tween's target is compared here, since these tweens keep no id, unlike
            // DOTween, where targetOrId may also be an id.
            return Each(t => t.target == targetOrId, t => t.Finish(complete, true));
        }

        public static int KillAll(bool complete = false)
        {
            return Each(t => true, t => t.Finish(complete, true));
        }

        public static int CompleteAll(bool withCallbacks = false)
        {
            return Each(t => true, t => t.Finish(true, withCallbacks));
        }

        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored here, while DOTween with destroy true also destroys
            // its own object and resets its settings.
            Each(t => true, t => t.Finish(false, false));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            runner.tweens.Add(tween);
            return tween;
        }

        internal static void Detach(Tween tween)
        {
            if (runner != null)
            {
                runner.tweens.Remove(tween);
            }
        }

        private static int Each(Predicate<Tween> match, Action<Tween> action)
        {
            if (runner == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Tween tween in runner.tweens.ToArray())
            {
                if (!tween.killed && match(tween))
                {
                    action(tween);
                    count++;
                }
            }
            runner.tweens.RemoveAll(t => t.killed);
            return count;
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        internal List<Tween> tweens = new List<Tween>();

        private void Update()
        {
            // 回调中新建的 tween 从下一帧开始
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                try
                {
                    if (tween.Goto(tween.elapsed + Time.deltaTime))
                    {
                        tween.killed = DOTween.defaultAutoKill;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    tween.killed = true;
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }
}
