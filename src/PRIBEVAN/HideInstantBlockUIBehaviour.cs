/*
 * Shows and hides a UI element through a CanvasGroup by stepping its alpha each frame in
 * coroutines. A show switches the owner object on first, and a hide turns off interaction and
 * raycast blocking once the fade is done. When a transition finishes it calls the supplied action
 * and then notifies the owning AbstractUIElement; cancelling jumps straight to the end state
 * instead.
 */
using System;
using System.Collections;
using PRIBEVAN;
using UnityEngine;

namespace PRIBEVAN
{
	public class HideInstantBlockUIBehaviour : AbstractUIBehaviour, IEnableOverTime, IEnable, IDisableOverTime, IDisable, IFadeable
    {
        public float FadeTime { get; private set; }

        public override bool IsDisablingObjects {get{ return true;}}

        protected HideInstantBlockUIBehaviour()
        {

        }

        public HideInstantBlockUIBehaviour(AbstractUIElement behaviour, float fadeTime, CanvasGroup canvasGroup) :
            base(behaviour, canvasGroup)
        {
            // Negative fade times are raised to 0. FadeTime acts as a speed, not a duration: each
            // frame alpha moves by FadeTime × smoothDeltaTime × 1.5, so FadeTime 2 at 0.016 s per
            // frame moves 0.048 and a full fade takes about 21 frames.
            FadeTime = Mathf.Clamp(fadeTime, 0f, float.MaxValue);
            Log.ErrorIf("UI", canvasGroup == null, "Fade transitions must have a canvasGroup, value was null!", null);
        }

        protected override void OnCancelledEnabling()
        {
            CanvasGroup.alpha = 1f;
        }

        protected override void OnCancelledDisabling()
        {
            CanvasGroup.alpha = 0f;
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;
        }

        public IEnumerator Enabling(Action onComplete)
        {
            var canvasGroup = CanvasGroup;
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = WasBlockingRaycasts;
            if (!Owner.activeSelf)
            {
                Owner.SetActive(true);
            }
            // With FadeTime 0 the step would be 0 and the loop could never end, so alpha is set to
            // its target at once.
            if (FadeTime == 0f) canvasGroup.alpha = 1f;
            while (canvasGroup.alpha < 1f)
            {
                var effectivAddition = FadeTime * Time.smoothDeltaTime * _fadeMultiplier;
                canvasGroup.alpha = canvasGroup.alpha.IncrementUntil(effectivAddition, 1f);
                yield return null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            ((AbstractUIElement)Behaviour).OnEnabledCompleted();
        }

        public IEnumerator Disabling(Action onComplete)
        {
            var canvasGroup = CanvasGroup;
            canvasGroup.alpha = 1f;
            // If the owner is already inactive, the coroutine stops here with alpha left at 1 and
            // calls neither onComplete nor OnDisabledCompleted.
            if (!Owner.activeSelf) yield break;
            if (FadeTime == 0f) canvasGroup.alpha = 0f;
            while (canvasGroup.alpha > 0f)
            {
                var effectivAddition = FadeTime * Time.smoothDeltaTime * _fadeMultiplier;
                canvasGroup.alpha = canvasGroup.alpha.DecrementUntil(effectivAddition, 0f);
                yield return null;
            }
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;

            if (onComplete != null) onComplete();
            ((AbstractUIElement)Behaviour).OnDisabledCompleted();
        }
        private float _fadeMultiplier = 1.5f;
    }
}
