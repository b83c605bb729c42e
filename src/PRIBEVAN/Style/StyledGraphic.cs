using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// This is the base for components that restyle a UI Graphic. It registers with StyleManager on
    /// start and re-applies its style whenever StyleChanged is raised.
    /// </summary>
    public abstract class StyledGraphic<T> : ManagedBehaviour, IStyled where T : Graphic
    {
        /// <summary>
        /// Graphic Component.
        /// </summary>
        public T Graphic
        {
            get => graphic;
            set => graphic = value;
        }
        
        /// <summary>
        /// Shadow Component.
        /// </summary>
        public Shadow Shadow
        {
            get => shadow;
            set => shadow = value;
        }
        
        /// <summary>
        /// Outline Component.
        /// </summary>
        public Outline Outline
        {
            get => outline;
            set => outline = value;
        }

        [SerializeField] private T graphic;
        [SerializeField] private Shadow shadow; 
        [SerializeField] private Outline outline;

        // This is to suppress Rider complaining that this trivial method is never called by user scripts.
        [UsedImplicitly]
        protected override void OnReset()
        {
            // OnReset fills in the references from components already on the GameObject, so they
            // do not have to be wired by hand.
            Graphic = GetComponent<T>();
            Outline = GetComponent<Outline>();

            // Outline derives from Shadow, so GetComponent<Shadow> can return the Outline itself.
            // Rejecting that case stops one component being styled as both shadow and outline.
            var tempShadow = GetComponent<Shadow>();
            Shadow = tempShadow != Outline ? tempShadow : null;
        }

        // This is to suppress Rider complaining that this trivial method is never called by user scripts.
        [UsedImplicitly]
        protected override void OnStart()
        {
            // Registration also applies the current style right away, through
            // AddOnStyleChangedEvent.
            StyleManager.AddOnStyleChangedEvent(this);
        }

        public abstract void OnStyleChanged();
    }
}
