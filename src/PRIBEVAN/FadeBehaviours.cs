/*
 * Two CanvasGroup transitions that fade a UI element in and out as coroutines driven one frame at
 * a time. Each frame alpha moves by FadeTime × smoothDeltaTime × 1.5, so FadeTime acts as a speed,
 * and zero means instant. When a fade finishes, the behaviour sets interactable and raycast
 * blocking and then reports back to its AbstractUIElement through OnEnabledCompleted or
 * OnDisabledCompleted. FadeOffUIBehaviour deactivates the owner at the end of a fade-out.
 * HideUIBehaviour keeps the owner active and hides it only through the CanvasGroup.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Fades in after activating the owner, and fades out before deactivating it.
    /// </summary>
    public class FadeOffUIBehaviour : AbstractUIBehaviour, IEnableOverTime, IDisableOverTime, IFadeable
    {
        public float FadeTime { get; private set; }
        public override bool IsDisablingObjects => true;

        private float _fadeMultiplier = 1.5f;

        protected FadeOffUIBehaviour() : base() { }

        public FadeOffUIBehaviour(AbstractUIElement behaviour, float fadeTime, CanvasGroup canvasGroup) : base(behaviour, canvasGroup)
        {
            // Negative times are clamped to 0, which takes the instant path.
            this.FadeTime = Mathf.Clamp(fadeTime, 0f, float.MaxValue);

            Log.ErrorIf("UI", canvasGroup == null, "Fade transitions must have a canvasGroup, value was null!", null);
        }

        /// <summary>
        /// A cancelled fade-in snaps straight to the fully shown state, restoring the raycast
        /// blocking recorded as WasBlockingRaycasts.
        /// </summary>
        protected override void OnCancelledEnabling()
        {
            CanvasGroup.alpha = 1f;
            CanvasGroup.interactable = true;
            CanvasGroup.blocksRaycasts = WasBlockingRaycasts;
        }

        protected override void OnCancelledDisabling()
        {
            CanvasGroup.alpha = 0f;
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;
        }

        public IEnumerator Enabling(Action onComplete)
        {
            var canvasGroup = this.CanvasGroup;
            canvasGroup.alpha = 0f;
            // Raycast blocking is restored before the fade starts, but interactable is set only
            // after alpha reaches 1. The element therefore catches clicks during the fade without
            // reacting to them.
            CanvasGroup.blocksRaycasts = WasBlockingRaycasts;

            if (!Owner.activeSelf)
            {
                Owner.SetActive(true);
            }
            // On the instant path alpha jumps to 1 and the completion below runs at once.
            if (FadeTime == 0f)
            {
                canvasGroup.alpha = 1f;
            }

            while (canvasGroup.alpha < 1f)
            {
                // Example: FadeTime 2 at 60 fps gives 2 × 0.0167 × 1.5 ≈ 0.05 per frame, about 20
                // frames (a third of a second) from 0 to 1. A larger FadeTime fades faster.
                var increment = (FadeTime * Time.smoothDeltaTime) * _fadeMultiplier;
                canvasGroup.alpha = canvasGroup.alpha.IncrementUntil(increment, 1f);
                yield return null;
            }

            canvasGroup.interactable = true;
            onComplete?.Invoke();
            ((AbstractUIElement)Behaviour).OnEnabledCompleted();
        }

        public IEnumerator Disabling(Action onComplete)
        {
            var canvasGroup = this.CanvasGroup;
            canvasGroup.alpha = 1f;
            CanvasGroup.blocksRaycasts = false;

            // An owner that is already inactive stops here with alpha left at 1, and neither
            // onComplete nor OnDisabledCompleted is invoked.
            if (!Owner.activeSelf)
            {
                canvasGroup.interactable = false;
                yield break;
            }
            if (FadeTime == 0f)
            {
                canvasGroup.alpha = 0f;
            }

            while (canvasGroup.alpha > 0f)
            {
                var increment = (FadeTime * Time.smoothDeltaTime) * _fadeMultiplier;
                canvasGroup.alpha = canvasGroup.alpha.DecrementUntil(increment, 0f);
                yield return null;
            }

            // The owner is deactivated before onComplete runs, so callbacks see it already
            // inactive.
            Owner.SetActive(false);
            canvasGroup.interactable = false;
            onComplete?.Invoke();
            ((AbstractUIElement)Behaviour).OnDisabledCompleted();
        }
    }

    /// <summary>
    /// Shows and hides by alpha, interactable and raycast blocking only. IsDisablingObjects is
    /// false because the owner stays active.
    /// </summary>
    public class HideUIBehaviour : AbstractUIBehaviour, IEnableOverTime, IDisableOverTime, IFadeable
    {
        public float FadeTime { get; private set; }
        public override bool IsDisablingObjects => false;

        private bool _wasBlockingRaycasts;

        private float _fadeMultiplier = 1.5f;

        protected HideUIBehaviour() : base() { }

        public HideUIBehaviour(AbstractUIElement behaviour, float fadeTime, CanvasGroup canvasGroup) : base(behaviour, canvasGroup)
        {
            this.FadeTime = Mathf.Clamp(fadeTime, 0f, float.MaxValue);

            Log.ErrorIf("UI", canvasGroup == null, "Fade transitions must have a canvasGroup, value was null!", null);
        }

        protected override void OnCancelledEnabling()
        {
            CanvasGroup.alpha = 1f;
            CanvasGroup.interactable = true;
            CanvasGroup.blocksRaycasts = WasBlockingRaycasts;
        }

        protected override void OnCancelledDisabling()
        {
            CanvasGroup.alpha = 0f;
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// Unlike FadeOffUIBehaviour, raycast blocking is restored only when the fade-in ends, so
        /// the element ignores clicks while it appears.
        /// </summary>
        public IEnumerator Enabling(Action onComplete)
        {
            var canvasGroup = this.CanvasGroup;
            canvasGroup.alpha = 0f;

            if (!Owner.activeSelf)
            {
                Owner.SetActive(true);
            }
            // This instant path sets the final state and completes at once.
            if (FadeTime == 0f)
            {
                canvasGroup.interactable = true;
                canvasGroup.blocksRaycasts = WasBlockingRaycasts;
                canvasGroup.alpha = 1f;
                onComplete?.Invoke();
                ((AbstractUIElement)Behaviour).OnEnabledCompleted();
                yield break;
            }

            while (canvasGroup.alpha < 1f)
            {
                var increment = (FadeTime * Time.smoothDeltaTime) * _fadeMultiplier;
                canvasGroup.alpha = canvasGroup.alpha.IncrementUntil(increment, 1f);
                yield return null;
            }

            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = WasBlockingRaycasts;
            onComplete?.Invoke();
            ((AbstractUIElement)Behaviour).OnEnabledCompleted();
        }

        public IEnumerator Disabling(Action onComplete)
        {
            var canvasGroup = this.CanvasGroup;
            canvasGroup.alpha = 1f;

            // Disabling also activates the owner, so a hidden element stays active with alpha 0.
            if (!Owner.activeSelf)
            {
                Owner.SetActive(true);
            }
            if (FadeTime == 0f)
            {
                canvasGroup.interactable = false;
                canvasGroup.blocksRaycasts = false;
                canvasGroup.alpha = 0f;
                onComplete?.Invoke();
                ((AbstractUIElement)Behaviour).OnDisabledCompleted();
                yield break;
            }

            while (canvasGroup.alpha > 0f)
            {
                var increment = (FadeTime * Time.smoothDeltaTime) * _fadeMultiplier;
                canvasGroup.alpha = canvasGroup.alpha.DecrementUntil(increment, 0f);
                yield return null;
            }

            // Interactable and raycast blocking stay on for the whole fade-out and are cleared
            // only here, when alpha has reached 0.
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            onComplete?.Invoke();
            ((AbstractUIElement)Behaviour).OnDisabledCompleted();
        }
    }
}
