// Stand-in for DOTween (DG.Tweening, tween library, not available here): DOTween.Init, To and
// Sequence. Tweens run on the stand-in's frame loop: like DOTween, a hidden "[DOTween]"
// GameObject kept across scene loads holds a component whose Update advances every playing tween
// by Time.deltaTime. A tween starts (takes its start value) on its first update after creation.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public class DOTween
    {
        internal static bool useSafeMode = true;
        internal static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;

        static readonly List<Tween> playing = new List<Tween>();
        static DOTweenComponent driver;

        static DOTween() { UnityStandIn.WorldReset += () => { playing.Clear(); driver = null; }; }

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
            if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
            EnsureDriver();
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3>(null, () => getter(), v => setter(v), endValue, duration, Ops.Vector3Lerp, Ops.Vector3Sub));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T tween) where T : Tween
        {
            EnsureDriver();
            playing.Add(tween);
            return tween;
        }

        static void EnsureDriver()
        {
            if (driver != null) return;
            var go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<DOTweenComponent>();
        }

        /// <summary>A tween that throws does not stop the others; in safe mode it is killed.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in playing.ToArray())
            {
                try
                {
                    if (t.nested || t.Advance(deltaTime)) playing.Remove(t);
                }
                catch (Exception e)
                {
                    if (useSafeMode) playing.Remove(t);
                    else Debug.LogException(e);
                }
            }
        }
    }

    /// <summary>The hidden driver: advances the playing tweens once a frame.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }

    internal static class Ops
    {
        public static Vector3 Vector3Lerp(Vector3 start, Vector3 change, float f) { return start + change * f; }
        public static Vector3 Vector3Sub(Vector3 end, Vector3 start) { return end - start; }
        public static float FloatLerp(float start, float change, float f) { return start + change * f; }
        public static float FloatSub(float end, float start) { return end - start; }
        /// <summary>Per axis, the shortest way round from start to end.</summary>
        public static Vector3 AngleSub(Vector3 end, Vector3 start)
        {
            return new Vector3(Delta(start.x, end.x), Delta(start.y, end.y), Delta(start.z, end.z));
        }
        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d <= -180f) d += 360f;
            return d;
        }
    }
}
