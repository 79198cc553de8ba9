// Stand-in for DOTween's tween classes (DG.Tweening): Tween, Tweener, TweenerCore, Sequence and their enums.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>Callback run by a tween.</summary>
    public delegate void TweenCallback();

    /// <summary>Easing curves; the default of a tweener is OutQuad, of a sequence Linear.</summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        InOutQuad,
        InCubic,
        InCirc,
        OutElastic
    }

    /// <summary>How a looping tween restarts: from the start, or back and forth.</summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>How a rotation goes: shortest way, the full given angles, or added to the current ones.</summary>
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        LocalAxisAdd
    }

    /// <summary>Path curve kind (the stand-in always goes straight between the points).</summary>
    public enum PathType
    {
        CatmullRom
    }

    /// <summary>Path orientation mode (ignored).</summary>
    public enum PathMode
    {
        TopDown2D
    }

    /// <summary>
    /// A timed animation advanced by DOTween each frame. It plays after its delay, goes through its
    /// loops, calls OnComplete at the end and is then killed.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Speed factor applied to the frame time.</summary>
        public float timeScale = 1f;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true;
        private float elapsed;
        private bool playing = true;
        private bool started;

        internal Tween()
        {
            DOTween.Add(this);
        }

        /// <summary>Duration of all loops, delay excluded; infinite for endless loops.</summary>
        public float Duration()
        {
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        public bool IsPlaying()
        {
            return active && playing;
        }

        public void TogglePause()
        {
            playing = !playing;
        }

        /// <summary>Jumps to a position (delay excluded); reaching the end completes the tween.</summary>
        public void Goto(float to, bool andPlay = false)
        {
            if (!active)
            {
                return;
            }
            elapsed = delay + to;
            playing = andPlay;
            if (GotoTime(to))
            {
                Finish();
            }
        }

        /// <summary>Stops the tween; with complete, it first jumps to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete && loops >= 0)
            {
                GotoTime(Duration());
                Finish();
                return;
            }
            active = false;
            DOTween.tweens.Remove(this);
        }

        internal void Update(float deltaTime)
        {
            if (!playing)
            {
                return;
            }
            if (target is UnityEngine.Object unityObject && unityObject == null)
            {
                Kill();
                return;
            }
            elapsed += deltaTime * timeScale;
            if (elapsed >= delay && GotoTime(elapsed - delay))
            {
                Finish();
            }
        }

        /// <summary>Sets the tween at a time over all its loops; true when that is the end.</summary>
        internal bool GotoTime(float time)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            bool end = loops >= 0 && time >= duration * loops;
            int loop = loops > 0 ? loops - 1 : 0;
            float t = 1f;
            if (duration > 0f)
            {
                if (end)
                {
                    time = duration * loops;
                }
                loop = (int)Math.Min(time / duration, loops < 0 ? int.MaxValue : loops - 1);
                t = (time - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            Render(DOTween.Evaluate(ease, t));
            return end;
        }

        internal void Finish()
        {
            active = false;
            DOTween.tweens.Remove(this);
            onComplete?.Invoke();
        }

        /// <summary>Called once, when the tween first moves.</summary>
        internal virtual void Begin()
        {
        }

        /// <summary>Shows the tween at an eased fraction of one loop.</summary>
        internal abstract void Render(float t);
    }

    /// <summary>A tween that moves one value from a start to an end.</summary>
    public abstract class Tweener : Tween
    {
        /// <summary>Uses this start value instead of the one read when the tween starts.</summary>
        public abstract Tweener ChangeStartValue(object newStartValue);
    }

    /// <summary>Tweens appended one after another, with intervals and callbacks in between.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> items = new List<Item>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        /// <summary>Adds a tween that starts when everything before it has ended.</summary>
        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            items.Add(new Item { time = duration, tween = tween });
            duration += tween.Duration();
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { time = duration, callback = callback });
            return this;
        }

        internal override void Render(float t)
        {
            float position = t * duration;
            foreach (Item item in items)
            {
                if (item.time > position || !active)
                {
                    break;
                }
                if (item.done)
                {
                    continue;
                }
                if (item.tween == null)
                {
                    item.done = true;
                    item.callback();
                }
                else if (item.tween.GotoTime(position - item.time))
                {
                    item.done = true;
                    item.tween.Finish();
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// Tweener of a value read by a getter and written by a setter; the interpolation is given
    /// by the method that made it (T1 is the value type, T2 the end value type).
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly Func<T1> getter;
        private readonly Action<T1> setter;
        private readonly Func<T1, T2, float, T1> interpolate;
        private readonly T2 endValue;
        private T1 startValue;
        private bool startChanged;

        internal TweenerCore(object target, Func<T1> getter, Action<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> interpolate)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.interpolate = interpolate;
        }

        public override Tweener ChangeStartValue(object newStartValue)
        {
            startValue = (T1)newStartValue;
            startChanged = true;
            return this;
        }

        internal override void Begin()
        {
            if (!startChanged)
            {
                startValue = getter();
            }
        }

        internal override void Render(float t)
        {
            setter(interpolate(startValue, endValue, t));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options tag of float tweens.</summary>
    public struct FloatOptions
    {
    }

    /// <summary>Options tag of vector tweens.</summary>
    public struct VectorOptions
    {
    }

    /// <summary>Options tag of tweens without options.</summary>
    public struct NoOptions
    {
    }
}
