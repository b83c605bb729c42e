// Stand-in for DOTween's ShortcutExtensions and TweenSettingsExtensions (DG.Tweening, tween
// library, not available here): the Transform shortcuts and the settings Basics and Sequences use.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3>(target, () => target.position, v => target.position = v, endValue, duration, Ops.Vector3Lerp, Ops.Vector3Sub));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(target, () => target.position.x,
                x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, Ops.FloatLerp, Ops.FloatSub));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(target, () => target.position.y,
                y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, Ops.FloatLerp, Ops.FloatSub));
        }

        /// <summary>Turns to the given euler angles, each axis the shortest way round (by them, when relative).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3>(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, Ops.Vector3Lerp, Ops.AngleSub));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(target, () => target.localScale.y,
                y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration, Ops.FloatLerp, Ops.FloatSub));
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>The end value is taken as a change from the start value (no effect once started, or on a sequence).</summary>
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null && !t.started && !(t is Sequence)) t.relative = true;
            return t;
        }

        /// <summary>Loops -1 plays for ever; 0 counts as 1.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
    }
}
