// Stand-in for DOTween's Tween, Tweener and Sequence (DG.Tweening, tween library, not available
// here): a tween has a duration per loop and a number of loops (-1 for ever) that restart, go back
// and forth (Yoyo) or add up (Incremental). Tweeners ease out (DOTween's default OutQuad) from the
// start value, taken when they start, to the end value (or by it, when relative). A sequence plays
// its tweens at their places on its own time line, linearly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool relative;
        internal bool started;
        internal bool completed;
        internal bool nested;
        internal float position;

        /// <summary>Length of one loop.</summary>
        internal abstract float LoopDuration { get; }
        internal abstract void Startup();
        /// <summary>Shows the state at this time within one loop (already turned round for a Yoyo's way back).</summary>
        internal abstract void Render(float loopTime, int loopIndex, bool backward);
        internal virtual bool TargetGone { get { return false; } }

        public float Duration(bool includeLoops = true)
        {
            if (!includeLoops) return LoopDuration;
            if (loops < 0) return float.PositiveInfinity;
            return LoopDuration * loops;
        }

        /// <summary>Goes to this time counted from the start of the first loop.</summary>
        internal void Goto(float time)
        {
            if (!started) { started = true; Startup(); }
            float full = Duration(true);
            if (time >= full) { time = full; completed = true; }
            if (time < 0f) time = 0f;
            position = time;
            float d = LoopDuration;
            int loop;
            float t;
            if (d <= 0f) { loop = loops < 0 ? 0 : loops - 1; t = 0f; }
            else
            {
                loop = (int)Math.Floor(time / d);
                t = time - loop * d;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; t = d; }
            }
            bool backward = loopType == LoopType.Yoyo && loop % 2 == 1;
            Render(backward ? d - t : t, loop, backward);
        }

        /// <summary>Moves on by deltaTime; true when the tween is done (completed or its target destroyed).</summary>
        internal bool Advance(float deltaTime)
        {
            if (completed) return true;
            if (TargetGone) return true;
            Goto(started ? position + deltaTime : deltaTime);
            return completed;
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly UnityEngine.Object target;
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly T endValue;
        readonly float duration;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> difference;
        T start;
        T change;

        public TweenerCore(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> difference)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.endValue = endValue;
            this.duration = Math.Max(0f, duration); this.lerp = lerp; this.difference = difference;
        }

        internal override float LoopDuration { get { return duration; } }
        internal override bool TargetGone { get { return !ReferenceEquals(target, null) && target == null; } }

        internal override void Startup()
        {
            if (TargetGone) return;
            start = getter();
            change = relative ? endValue : difference(endValue, start);
        }

        internal override void Render(float loopTime, int loopIndex, bool backward)
        {
            if (TargetGone) return;
            float f = duration > 0f ? loopTime / duration : 1f;
            float eased = -f * (f - 2f);
            if (loopType == LoopType.Incremental) eased += loopIndex;
            setter(lerp(start, change, eased));
        }
    }

    public sealed class Sequence : Tween
    {
        class Item { public float start; public Tween tween; }

        readonly List<Item> items = new List<Item>();
        float lastStart;

        internal Sequence() { }

        internal override float LoopDuration
        {
            get { return items.Count == 0 ? 0f : items.Max(i => i.start + ChildLength(i.tween)); }
        }

        static float ChildLength(Tween t)
        {
            float full = t.Duration(true);
            return float.IsInfinity(full) ? t.Duration(false) : full;
        }

        public Sequence Append(Tween t) { return Insert(LoopDuration, t); }
        public Sequence Join(Tween t) { return Insert(lastStart, t); }
        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t.nested || t == this) return this;
            t.nested = true;
            items.Add(new Item { start = Math.Max(0f, atPosition), tween = t });
            lastStart = Math.Max(0f, atPosition);
            return this;
        }

        internal override void Startup() { }

        internal override void Render(float loopTime, int loopIndex, bool backward)
        {
            IEnumerable<Item> order = backward ? Enumerable.Reverse(items) : items;
            foreach (Item item in order)
            {
                float local = loopTime - item.start;
                if (local < 0f)
                {
                    if (!item.tween.started) continue;
                    local = 0f;
                }
                float length = ChildLength(item.tween);
                if (local > length) local = length;
                if (item.tween.TargetGone) continue;
                item.tween.completed = false;
                item.tween.Goto(local);
            }
        }
    }
}
