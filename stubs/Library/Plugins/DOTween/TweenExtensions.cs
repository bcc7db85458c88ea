// Stand-in for the DOTween tween library: the chainable settings and the DO* shortcuts the game calls.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T tween, object id) where T : Tween
        {
            tween.id = id;
            return tween;
        }

        // loops: -1 (or int.MaxValue) plays without end.
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops < 0 || loops == int.MaxValue ? -1 : Mathf.Max(1, loops);
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loopType = loopType;
            return tween.SetLoops(loops);
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        // Recycling is not modelled; tweens are never reused.
        public static T SetRecyclable<T>(this T tween, bool recyclable) where T : Tween
        {
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        // Tweens play from creation; Play only returns the tween.
        public static T Play<T>(this T tween) where T : Tween
        {
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale,
                p => target.localScale = Vector3.LerpUnclamped(from, endValue, p));
        }

        /// <summary>
        /// Takes no snapping argument, unlike DOTween's DOMoveY, whose optional snapping flag
        /// rounds the tweened value to whole numbers.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.position.y, p =>
            {
                Vector3 position = target.position;
                position.y = Mathf.LerpUnclamped(from, endValue, p);
                target.position = position;
            });
        }

        /// <summary>
        /// As with DOMoveY here, this stub lacks the optional snapping flag that DOTween's
        /// DOAnchorPosY takes.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.anchoredPosition.y, p =>
            {
                Vector2 position = target.anchoredPosition;
                position.y = Mathf.LerpUnclamped(from, endValue, p);
                target.anchoredPosition = position;
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color from = Color.white;
            return new Tweener(target, duration, () => from = target.color,
                p => target.color = Color.LerpUnclamped(from, endValue, p));
        }

        // Fades the alpha only; the color's other channels stay as they are.
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.color.a, p =>
            {
                Color color = target.color;
                color.a = Mathf.LerpUnclamped(from, endValue, p);
                target.color = color;
            });
        }
    }
}
