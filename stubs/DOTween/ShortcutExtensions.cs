// Stand-in for DOTween's shortcuts (DG.Tweening), written from the game's calls: each starts a
// tween of one property of its target (see Tween.cs).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), duration, DOTween.Eased(endValue, Mathf.Lerp));

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.anchoredPosition3D,
                v => target.anchoredPosition3D = v, duration, DOTween.Eased(endValue, Vector3.LerpUnclamped));

        /// <summary>Tweens the local scale to endValue on every axis.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, duration,
                DOTween.Eased(new Vector3(endValue, endValue, endValue), Vector3.LerpUnclamped));

        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut) =>
            new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v, duration,
                Shake(duration, strength, vibrato, randomness, fadeOut));

        /// <summary>Shakes the local position (a camera shake) with DOTween's defaults: vibrato 10, randomness 90, fading out.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength) =>
            new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v, duration,
                Shake(duration, strength, 10, 90f, true));

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            new TweenerCore<Color>(target, () => target.color, c => target.color = c, duration, DOTween.Eased(endValue,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t)));

        /// <summary>Tweens the alpha of the colour only.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.color.a,
                a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), duration, DOTween.Eased(endValue, Mathf.Lerp));

        /// <summary>
        /// vibrato * duration straight moves (at least two) of up to strength on each axis about the
        /// start, each turning back from the last by up to randomness degrees on each axis, shrinking
        /// to nothing with fadeOut; the end is exactly the start.
        /// </summary>
        static Func<Vector3, float, Vector3> Shake(float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            int moves = Math.Max(2, (int)(vibrato * duration));
            var offsets = new Vector3[moves + 1];
            Vector3 direction = Turn(180f) * Vector3.up;
            for (int i = 1; i < moves; i++)
            {
                direction = Turn(randomness) * -direction;
                offsets[i] = direction * (strength * (fadeOut ? 1f - (float)i / moves : 1f));
            }
            return (start, t) =>
            {
                float at = t * moves;
                int i = Math.Min((int)at, moves - 1);
                return t >= 1f ? start : start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], at - i);
            };
        }

        static Quaternion Turn(float degrees) => Quaternion.Euler(
            UnityEngine.Random.Range(-degrees, degrees), UnityEngine.Random.Range(-degrees, degrees), UnityEngine.Random.Range(-degrees, degrees));
    }
}
