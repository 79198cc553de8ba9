// Stand-in for DOTween's extension methods (DG.Tweening): tween settings and the DO... shortcuts on Unity objects.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Chainable settings of a tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        /// <summary>Plays the tween loops times; -1 loops forever.</summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            tween.loops = loops;
            tween.loopType = loopType;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    /// <summary>Tweens of Unity objects; each starts from the value the target has when it starts.</summary>
    public static class ShortcutExtensions
    {
        private static TweenerCore<T, T, NoOptions> Make<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> interpolate)
        {
            return new TweenerCore<T, T, NoOptions>(target, getter, setter, endValue, duration, interpolate);
        }

        private static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, Lerp);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Lerp);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z), endValue, duration, Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Lerp);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, Rotation(mode));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, Rotation(mode));
        }

        /// <summary>Euler-angle interpolation of a rotate mode.</summary>
        private static Func<Vector3, Vector3, float, Vector3> Rotation(RotateMode mode)
        {
            switch (mode)
            {
                case RotateMode.LocalAxisAdd: return (a, b, t) => a + b * t;
                case RotateMode.FastBeyond360: return Lerp;
                default: return (a, b, t) => a + new Vector3(Shortest(b.x - a.x), Shortest(b.y - a.y), Shortest(b.z - a.z)) * t;
            }
        }

        private static float Shortest(float angle)
        {
            angle %= 360f;
            return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
        }

        /// <summary>Scale swings around its start by punch, vibrato half-swings that fade out.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, punch, duration, (a, p, t) => a + p * (float)(Math.Sin(t * vibrato * Math.PI) * (1 - t)));
        }

        /// <summary>Position wobbles around its start by up to strength (fading out if asked), then returns to it.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // The randomness and snapping arguments are ignored here, and the target follows a
            // fixed sine figure in x and y only, unlike DOTween, which shakes in random directions
            // and rounds values to whole numbers when snapping is set.
            return Make(target, () => target.position, v => target.position = v, Vector3.zero, duration, (a, b, t) =>
            {
                double angle = t * vibrato * Math.PI;
                float size = t >= 1f ? 0f : strength * (fadeOut ? 1f - t : 1f);
                return a + new Vector3((float)Math.Sin(angle), (float)Math.Sin(2 * angle), 0f) * size;
            });
        }

        /// <summary>Moves along the points in straight lines, each part taking the same time.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            // pathType is ignored, so a CatmullRom path stays straight here, and each part takes
            // an equal share of the time whatever its length, unlike DOTween, which curves such
            // paths and moves along them at constant speed.
            return Make(target, () => target.position, v => target.position = v, path[path.Length - 1], duration, (a, b, t) =>
            {
                float along = t * path.Length;
                int part = Math.Min((int)along, path.Length - 1);
                return Lerp(part == 0 ? a : path[part - 1], path[part], along - part);
            });
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Lerp);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return Make(target, () => new Vector2(target.preferredWidth, target.preferredHeight), v =>
            {
                target.preferredWidth = v.x;
                target.preferredHeight = v.y;
            }, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration)
        {
            return Make(target, () => target.value, v => target.value = v, endValue, duration, Lerp);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, Lerp);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, Lerp);
        }
    }
}
