/*
 * Shows and hides a UI element instantly by activating or deactivating its owner. When a
 * CanvasGroup is present, it also sets interactable and alpha, then reports completion to the
 * element straight away.
 */
using UnityEngine;

namespace PRIBEVAN
{
    public class ToggleUIBehaviour : AbstractUIBehaviour
    {
        public override bool IsDisablingObjects => true;

        protected ToggleUIBehaviour() : base() { }
        
        /// <summary>
        /// This constructor takes no CanvasGroup, so the CanvasGroup steps are skipped. The
        /// completion calls still cast Behaviour to AbstractUIElement, so the behaviour passed here
        /// must be one.
        /// </summary>
        public ToggleUIBehaviour(MonoBehaviour behaviour) : base(behaviour) { }
        public ToggleUIBehaviour(AbstractUIElement behaviour, CanvasGroup canvasGroup) : base(behaviour, canvasGroup) { }

        /// <summary>
        /// Nothing runs over time, so a cancel has no state to restore.
        /// </summary>
        protected override void OnCancelledEnabling() { }

        protected override void OnCancelledDisabling() { }

        protected override void OnEnableRequest()
        {
            Owner.SetActive(true);

            if (CanvasGroup != null)
            {
                this.CanvasGroup.interactable = true;
                this.CanvasGroup.alpha = 1f;
            }
            
            ((AbstractUIElement)Behaviour).OnEnabledCompleted();
        }

        protected override void OnDisableRequest()
        {
            // The owner is deactivated before the CanvasGroup is updated and completion is
            // reported.
            Owner.SetActive(false);

            if (CanvasGroup != null)
            {
                this.CanvasGroup.interactable = false;
                this.CanvasGroup.alpha = 0f;
            }
            
            ((AbstractUIElement)Behaviour).OnDisabledCompleted();
        }
    }
}
