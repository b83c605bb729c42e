using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN.Style
{
    /// <summary>
    /// An utility class that invokes the actions that will style the GameObjects in their registration order.
    /// </summary>
    public static class StyleManager
    {
        /// <summary>
        /// This is invoked every time a style is changed.
        /// </summary>
        [Tooltip("This is invoked every time a style is changed.")] 
        public static UnityEvent StyleChanged = new UnityEvent();
        
        /// <summary>
        /// Name of the style changed callback.
        /// </summary>
        public const string OnStyleChanged = "OnStyleChanged";
        
        /// <summary>
        /// Invoke this to produce all the style changes to all the objects that need updated.
        /// </summary>
        public static void InvokeOnStyleChanged()
        {
            // Listeners run in the order they were added, as UnityEvent does, so objects are
            // restyled in the order they registered.
            StyleChanged?.Invoke();
        }

        /// <summary>
        ///  Use to add objects to the callback manager for styling. Call it within OnStart.
        /// </summary>
        /// <param name="styled">Any object that implement this interface to register their styling logic.</param>
        public static void AddOnStyleChangedEvent(IStyled styled)
        {
            // Removing the listener before adding it keeps registration idempotent. Registering
            // twice still leaves a single listener, so the style is never applied twice per
            // change.
            StyleChanged.RemoveListener(styled.OnStyleChanged);
            StyleChanged.AddListener(styled.OnStyleChanged);
            // The style is applied at once on registration, so the object is correct before any
            // later change event arrives.
            styled.OnStyleChanged();
        }
    }
}
