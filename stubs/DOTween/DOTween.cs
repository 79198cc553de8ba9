// Stand-in for DOTween's manager (DG.Tweening.DOTween): makes tweens and advances them with UnityEngine.Engine's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Creates tweens and plays every active one on each frame of the engine.</summary>
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static int lastFrame;

        static DOTween()
        {
            Engine.FrameUpdate += Update;
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static TweenerCore<float, float, FloatOptions> To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<int, int, NoOptions> To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int, int, NoOptions>(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        /// <summary>True while an active tween animates this target.</summary>
        public static bool IsTweening(object target)
        {
            return tweens.Exists(tween => tween.target == target);
        }

        internal static void Add(Tween tween)
        {
            DropIfReset();
            tweens.Add(tween);
        }

        /// <summary>Engine.Reset restarts the frame count: the tweens made before it are dropped.</summary>
        private static void DropIfReset()
        {
            if (Time.frameCount < lastFrame)
            {
                tweens.Clear();
            }
            lastFrame = Time.frameCount;
        }

        private static void Update(float deltaTime)
        {
            DropIfReset();
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                // An exception in a tween's callback is logged, as the frame player logs a behaviour's, and the frame goes on.
                try
                {
                    tween.Update(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Eased value of a fraction t in 0..1; 0 and 1 stay exact.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t;
            }
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }
}
