// Stand-in for DOTween (DG.Tweening), written from the game's calls: tweens on the engine's clock,
// advanced by Time.deltaTime in the Update of one hidden DOTweenComponent.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        /// <summary>Tweens the value that getter reads and setter writes to endValue, over duration seconds.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float>(null, getter, setter, duration, Eased(endValue, Mathf.Lerp));

        /// <summary>From the start value to exactly endValue, with DOTween's default ease, OutQuad.</summary>
        internal static Func<T, float, T> Eased<T>(T endValue, Func<T, T, float, T> lerp) =>
            (start, t) => t >= 1f ? endValue : lerp(start, endValue, t * (2f - t));
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>action runs once, when the tween ends (not when its target is destroyed first).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    /// <summary>A live tween: it starts on its first tick, reading the value it starts from then.</summary>
    public abstract class Tween
    {
        readonly Object target;
        readonly float duration;
        float elapsed;
        bool started;
        internal TweenCallback onComplete;

        /// <summary>target null: no target, nothing drops the tween.</summary>
        internal Tween(Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            DOTweenComponent.Add(this);
        }

        /// <summary>Reads the value that the tween starts from.</summary>
        internal abstract void Begin();

        /// <summary>Sets the value at t, the part of the time gone (0 to 1); at 1, exactly the last value.</summary>
        internal abstract void Apply(float t);

        /// <summary>
        /// Advances the tween by step seconds; false once it has ended or its target is gone. An
        /// exception from the tween or its callback is logged and ends the tween.
        /// </summary>
        internal bool Tick(float step)
        {
            if (!ReferenceEquals(target, null) && target == null)
            {
                return false;
            }
            try
            {
                if (!started)
                {
                    started = true;
                    Begin();
                }
                elapsed += step;
                if (elapsed < duration)
                {
                    Apply(elapsed / duration);
                    return true;
                }
                Apply(1f);
                onComplete?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return false;
        }
    }

    /// <summary>A tween that animates one value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener(Object target, float duration) : base(target, duration)
        {
        }
    }

    /// <summary>Sets the value at each part of the time gone, from the value it started from.</summary>
    sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, float, T> valueAt;
        T startValue;

        public TweenerCore(Object target, DOGetter<T> getter, DOSetter<T> setter, float duration, Func<T, float, T> valueAt)
            : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.valueAt = valueAt;
        }

        internal override void Begin() => startValue = getter();

        internal override void Apply(float t) => setter(valueAt(startValue, t));
    }

    /// <summary>
    /// The hidden ticker: made on first use on its own object, which scene loads keep, and made
    /// again when Engine.Boot has destroyed it (with the tweens of the earlier run).
    /// </summary>
    sealed class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            instance.tweens.Add(tween);
        }

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.Tick(Time.deltaTime))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
