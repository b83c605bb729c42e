/*
 * Holds gameplay helpers for Unity objects: lookup of goals by name and category, interaction
 * gating through global properties and game events, pointer-driven views that run an interaction
 * handler and pass it on to child views, a behaviour that feeds a global property into a progress
 * display, per-frame transform change tracking, and a static library of predicate and
 * nearest-object searches. A click on an AbstractViewInteraction asks its InteractableHandler
 * whether it may run and then runs it. When that handler completes, it fires its configured game
 * event, its subclass hook and its completion delegate, which the view subscribed to during Awake.
 * Match.HasComponent keeps a per-object cache on Game.Instance, and the component cache, transform
 * tracking and property linking all depend on the game being loaded. The file-type post processors
 * each report one extension and accept every add, update, delete or move.
 */
using System.Linq;

namespace PRIBEVAN
{
    public  sealed class Goal : IGoal, Storage.IStorage, Storage.INamed, Storage.IProcess, ICategory, Commands.ICommand, Commands.IRun, ICancelable, IPauseable, UnityEngine.EventSystems.IEventSystemHandler
    {
        /// <summary>
        /// Reads the IGoal components on the behaviour's GameObject and chooses one by name through
        /// FindNamed. When the object has no goals at all, it returns null without calling
        /// FindNamed.
        /// </summary>
        public static IGoal FindGoal( ManagedBehaviour behaviour, string name)
        {
            IGoal[] shadowGoals =  behaviour.GetComponents<IGoal>();
            if(shadowGoals.IsNullOrEmpty())
            {
                return null;
            }
            return shadowGoals.FindNamed( name);
        }

        public static IGoal[] FindAllGoals( ManagedBehaviour behaviour)
        {
            return    behaviour.GetComponents<IGoal>();
        }
        
        /// <summary>
        /// GetComponents runs at once, but the category filter is deferred LINQ. It runs each time
        /// the result is enumerated, so a goal whose Category changes before enumeration is judged
        /// by its new value.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<IGoal> FindAllGoalsOfCategory(ManagedBehaviour behaviour, string category) { 
            return  behaviour.GetComponents<IGoal>().Where((IGoal goal) => { return goal.IsInCategory( category); });
        }
        
        /// <summary>
        /// The static form checks any IGoal through its Category property, and the instance form
        /// below checks this goal's own Category. Both compare with EqualsInvariant.
        /// </summary>
        public static bool IsInCategory(IGoal goal, string category)
        {
            return goal.Category.EqualsInvariant( category);
        }

        public bool IsInCategory( string category)
        {
            return Category.EqualsInvariant( category);
        }

        public string Name { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// JsonIgnore leaves State out of Newtonsoft.Json output. The getter always returns
        /// Inactive, so this type never reports any progress of its own.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public GoalState State {
              get{
                return GoalState.Inactive;
            }
        }
        
        /// <summary>
        /// Run always throws InvalidOperationException. Only the name, the category and the static
        /// lookups do work here; the processing, override, cancel and pause members are empty.
        /// </summary>
        public void Run()
        {
            throw new System.InvalidOperationException("You are running a proxy class");
        }   

        public void PostProcess()
        {
        }

        public void PreProcess()
        {
        }

        public void Process()
        {
        }

        public void Override(IGoal byGoal)
        {
        }

        public void Cancel()
        {
        }

        public void Paused()
        {
        }

        public void Resumed()
        {
        }
    }
}
namespace PRIBEVAN
{
    public class Interactable : AbstractHandler, IInteractable
    {
       /// <summary>
       /// Names of global properties that are read as bools. Every listed property that exists must
       /// be true for IsInteractable to pass.
       /// </summary>
       [MenuMethod("Refresh")]
        [GlobalProperty]
		[UnityEngine.SerializeField] private string[] _whileTrue = null;

        #region IInteractable implementation

        /// <summary>
        /// Walks _whileTrue in order and returns false at the first name that is registered in
        /// GlobalProperties and reads false. Null or empty names and unregistered names are
        /// skipped, and a null array yields true. Example: with {"DoorOpen", "Missing"}, DoorOpen
        /// true and Missing unregistered, the result is true; with DoorOpen false, the result is
        /// false.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if(_whileTrue != null && _whileTrue.Length >= 0)
            {
                foreach(string property in _whileTrue)
                {
                    if(!string.IsNullOrEmpty(property))
                    {
                                if(GlobalProperties.Contains(property))
                        {
                                    if(!GlobalProperties.Get<bool>(property))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        #endregion

    }
}
namespace PRIBEVAN
{
    public class InteractableHandler : AbstractGoalHandler, IInteractable, IViewInteraction, IGoalCompleted
    {
		/// <summary>
		/// Any entry in this list marks an interaction as in progress (see IsRunningInteraction).
		/// This class only reads the list.
		/// </summary>
		[UnityEngine.Space][UnityEngine.Header("Runtime")][Goal] [UnityEngine.SerializeField] private System.Collections.Generic.List<string> _goalsRemaining;

		/// <summary>
		/// Game event fired on completion. An empty value means no event is fired, and
		/// IsInteractable then always returns true.
		/// </summary>
		[UnityEngine.Space][UnityEngine.Header("Event")][MenuMethod("Refresh")][GameEvent(AllowNull = true)] [UnityEngine.SerializeField] private string _eventName = null;
        
        [UnityEngine.Serialization.FormerlySerializedAs("_target")]
        [UnityEngine.SerializeField]
        private UnityEngine.Behaviour _targetComponent = null;

        /// <summary>
        /// Plain delegate called last in OnCompleted. AbstractViewInteraction subscribes to it in
        /// OnAwake.
        /// </summary>
        public UnityEngine.Events.UnityAction OnInteractionCompleted;
        public string EventName
        {
            get
            {
                return this._eventName;
            }
        }

        /// <summary>
        /// Clears the event name to an empty string. That turns off both event firing and the event
        /// check in IsInteractable until a name is set again.
        /// </summary>
        protected override void Refresh()
        {
            _eventName = string.Empty;
        }

        #region IViewInteraction implementation
        public virtual void OnHoverEnter(UnityEngine.Component uiComponent)
        {
            return;
        }
        
        public virtual void OnHoverExit(UnityEngine.Component uiComponent)
        {
            return;
        }
        #endregion

        /// <summary>
        /// True while _goalsRemaining holds at least one entry; a null or empty list counts as
        /// idle.
        /// </summary>
        public bool IsRunningInteraction()
        {
            return !_goalsRemaining.IsNullOrEmpty();
        }

        /// <summary>
        /// Re-entry guard: while goals are still outstanding, a second Run only logs a warning and
        /// returns, so base.Run is never reached for overlapping runs.
        /// </summary>
        public override void Run()
        {
            if(this.IsRunningInteraction())
            {
                Log.Warn("Interaction","Interaction is already running. We must wait for the goals to complete before we can attempt to start it again");
                return;
            }
            
            base.Run();
        }

        /// <summary>
        /// The order is fixed: the named game event fires first with this handler as sender, then
        /// OnInteractedInternal, then the delegate. Delegate subscribers therefore see any state
        /// the event listeners and the subclass hook changed.
        /// </summary>
        protected override void OnCompleted()
        {
            if(!string.IsNullOrEmpty(_eventName))
            {
                GameEventService.Fire( _eventName, this);
            }
            OnInteractedInternal();
            if(OnInteractionCompleted != null)
            {
                OnInteractionCompleted();
            }
        }

        protected virtual void OnInteractedInternal()
        {
        }


        #region IInteractable implementation

        /// <summary>
        /// Chooses among three cases. No event name gives true; a name that GameEventService does
        /// not know gives false; otherwise the result is whatever CanFire reports. For example, an
        /// event that exists but cannot fire right now makes the handler non-interactable.
        /// </summary>
        public virtual bool IsInteractable()
        {
            bool interactable = false;

            if(string.IsNullOrEmpty(_eventName))
            {
                interactable = true;
            }else if(!GameEventService.Exists( _eventName))
            {
                interactable = false;
            }else
            {
                interactable = GameEventService.CanFire( _eventName);
            }

            return interactable;
        }
        #endregion
    }

}

namespace PRIBEVAN
{
    /// <summary>
    /// RequireComponent makes the Unity editor add an InteractableHandler to the same GameObject
    /// alongside this component. The GetComponent fallbacks in OnReset and OnAwake rely on it.
    /// </summary>
    [UnityEngine.RequireComponent(typeof(InteractableHandler))]
    public class AbstractViewInteraction : AbstractHandler, 
                                                        UnityEngine.EventSystems.IPointerEnterHandler,
                                                        UnityEngine.EventSystems.IPointerExitHandler,
                                                        UnityEngine.EventSystems.IPointerDownHandler,
                                                        UnityEngine.EventSystems.IPointerClickHandler,
                                                        UnityEngine.EventSystems.IPointerUpHandler,
                                                        UnityEngine.EventSystems.ISelectHandler

    {
        /// <summary>
        /// Handler that this view drives. It is filled from the same GameObject on reset, or in
        /// OnAwake if it was left empty.
        /// </summary>
        [UnityEngine.SerializeField]
        protected InteractableHandler _targetObject;

        /// <summary>
        /// Filled in OnStart from GetComponentsInChildren. Unity includes components on the object
        /// itself in that search, which is why every forwarding loop skips child == this.
        /// </summary>
        [UnityEngine.HideInInspector][UnityEngine.SerializeField]
        private AbstractViewInteraction[] _children = null;

        #region LifeCycle
        protected override void OnRegister()
        {
            base.OnRegister();
            // Registers the view with Game under the AbstractViewInteraction type, after the base
            // registration has run.
            Game.Register<AbstractViewInteraction>(this);
        }
        /// <summary>
        /// Runs when the component is reset in the editor and always overwrites _targetObject with
        /// the handler on this GameObject.
        /// </summary>
        protected override void OnReset()
        {
            _targetObject = GetComponent<InteractableHandler>();
        }

        protected override void OnAwake()
        {
            if(_targetObject == null)
            {
                _targetObject = GetComponent<InteractableHandler>();
            }

            // When no handler was found, this logs an error and the subscription below is skipped.
            // The view then has no target.
            Log.ErrorIf("UI",_targetObject == null,"Target object for view interaction is null",gameObject);
            
            if(_targetObject != null)
            {
                // Removing the callback before adding it leaves exactly one subscription, even if
                // OnAwake runs again for the same handler. Without it, OnInteractionCompleted
                // could be called more than once per completion.
                _targetObject.OnInteractionCompleted -= OnInteractionCompleted;
                _targetObject.OnInteractionCompleted += OnInteractionCompleted;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Children are gathered in OnStart, so StartInteraction and the pointer handlers
            // forward only to views that existed when OnStart ran.
            this._children = GetComponentsInChildren<AbstractViewInteraction>();
        }
        #endregion


        #region Interaction

        /// <summary>
        /// Checks, runs, then notifies. The handler runs only if IsInteractable is true, and then
        /// every other view gets OnStartInteractation. The children are notified even when the
        /// handler's own Run declines because goals remain, since only IsInteractable is checked
        /// here.
        /// </summary>
        void StartInteraction()
        {
            if(this._targetObject.IsInteractable())
            {
                this._targetObject.Run();

                foreach(AbstractViewInteraction child in _children)
                {
                    if(child != this)
                    {
                        child.OnStartInteractation();
                    }
                }
            }
        }

        public override void Run()
        {
            StartInteraction();
        }

        /// <summary>
        /// The GameObject argument is ignored; both Run overloads end in StartInteraction.
        /// </summary>
        public override void Run(UnityEngine.GameObject gameObject)
        {
            Run();
        }

        protected virtual void OnStartInteractation()
        {
        }

        /// <summary>
        /// Reached through the handler's OnInteractionCompleted delegate that OnAwake subscribed.
        /// The base version does nothing.
        /// </summary>
        protected virtual void OnInteractionCompleted()
        {
        }
        #endregion


        #region mouse/touch Interaction
        
        protected virtual void OnHoverEnter()
        {
            _targetObject.OnHoverEnter( this);         
        }

        protected virtual void OnHoverExit()
        {
            _targetObject.OnHoverExit( this);
        }

        /// <summary>
        /// Hover runs only while the handler is interactable. This view's own OnHoverEnter runs
        /// first, then that of each other view cached in OnStart.
        /// </summary>
        public void OnPointerEnter( UnityEngine.EventSystems.PointerEventData eventData)
        {
            if(_targetObject.IsInteractable())
            {
                OnHoverEnter();

                foreach(AbstractViewInteraction child in _children)
                {
                    if(child != this)
                    {
                        child.OnHoverEnter();
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the same interactable check, evaluated again at exit time, and the same order as
        /// OnPointerEnter.
        /// </summary>
        public void OnPointerExit( UnityEngine.EventSystems.PointerEventData eventData)
        {
            if(_targetObject.IsInteractable())
            {
                OnHoverExit();
                foreach(AbstractViewInteraction child in _children)
                {
                    if(child != this)
                    {
                        child.OnHoverExit();
                    }
                }
            }
        }
        
        /// <summary>
        /// A click goes straight to StartInteraction. The down, up and select handlers below exist
        /// to implement their EventSystem interfaces and do nothing.
        /// </summary>
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.StartInteraction();
        }
        
        public void OnPointerDown( UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnPointerUp( UnityEngine.EventSystems.PointerEventData eventData)
        {
        }

        public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
        {
        }
        #endregion
    }
}


namespace PRIBEVAN
{
    /// <summary>
    /// Unity calls Start and Update on a MonoBehaviour by name; both are empty here.
    /// </summary>
    public class SelectableObject : UnityEngine.MonoBehaviour
    {
        // Use this for initialization
        void Start ()
        {
        }
        
        // Update is called once per frame
        void Update ()
        {
        
        }
        
    }
}

namespace PRIBEVAN
{
    /// <summary>
    /// Language and Quality can be set only inside this class; other code can only read them.
    /// </summary>
    public class QualitySetting : Storage.AbstractRule, Storage.IStorage, Storage.INamed, Storage.IProcess, IQualitySetting
    {
        public string Language { get; private set; }
        public string Quality { get; private set; }
    }
}

namespace PRIBEVAN
{
    public static class LightmapUtil 
    {

        public const string OldLightmapsFolderAssetPath = "Assets/LightmapData/";

        /// <summary>
        /// Conditional("UNITY_EDITOR") makes the compiler drop calls to PostProcessScene from any
        /// code built without that symbol. The body is empty in either case.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void PostProcessScene () {
        }
    }
}

namespace PRIBEVAN
{
    /// <summary>
    /// Feeds a global game property into an IProgressController each time the property changes. It
    /// can invert the value, apply an offset and a scale, and it fires events near either end of
    /// the range.
    /// </summary>
    public class LinkProgressToGameProperty : ManagedBehaviour
    {
        /// <summary>
        /// Multiplier applied last, so a value of 0..1 becomes 0..maxValue.
        /// </summary>
        [UnityEngine.SerializeField] private float maxValue = 1f;
        /// <summary>
        /// Set in the inspector. It must implement IProgressController; OnGameLoaded casts it into
        /// _progress.
        /// </summary>
        [UnityEngine.SerializeField] private ManagedBehaviour _progressComponent;
        private IProgressController _progress;

        [GlobalProperty]
        [MenuMethod("Refresh")]
        [UnityEngine.SerializeField] private string _propertyName;

        [UnityEngine.SerializeField] private bool _invertValue = false;

        /// <summary>
        /// Set to true only after every check in OnGameLoaded passes and the callback is
        /// registered.
        /// </summary>
        private bool _isValid = false;

        public UnityEngine.Events.UnityEvent OnMaxValue;
        public UnityEngine.Events.UnityEvent OnMinValue;

        GameProperty _property;


        /// <summary>
        /// The offset is in the range from 0 (no offset and progress starts from 0) to 1
        /// </summary>
        [UnityEngine.SerializeField] private float offset = 0;

        #region LinkProgressToGameProperty implementation

        /// <summary>
        /// Callback handed to GlobalProperties.Register; each update recomputes the value and sends
        /// it to the progress controller.
        /// </summary>
        void PropertyUpdated( GameProperty property)
        {
            this.CalculateValue( property);
        }


        /// <summary>
        /// Checks run in order: the property name, then the component reference, then its
        /// interface. The first failure logs an error, disables this behaviour and returns before
        /// Register, so a misconfigured instance never receives updates.
        /// </summary>
        protected override void OnGameLoaded()
        {
            if(string.IsNullOrEmpty(this._propertyName) || !GlobalProperties.Contains( _propertyName))
            {

                Log.Error("Property","There was no game property named: '" + _propertyName + "'",this.gameObject);
                this.enabled = false;
                return;
            }

            if(_progressComponent == null)
            {
                Log.Error("Utils","Progress component was not specified",gameObject);
                this.enabled = false;
                return;
            }

            if(!(_progressComponent is IProgressController))
            {
                Log.Error("Utils","Specified Progress component did not implement the IProgress interface",this.gameObject);
                this.enabled = false;
                return;
            }

            this._progress = (IProgressController)_progressComponent;

            GlobalProperties.Register( _propertyName, PropertyUpdated);

                this._isValid = true;
        }


        /// <summary>
        /// Converts the property to a float, optionally inverts it, fires the end-of-range events,
        /// then applies offset and maxValue. The events test the value before the offset, so they
        /// follow the raw (or inverted) property even when the offset clamps the bar to zero.
        /// </summary>
        private void CalculateValue(GameProperty property)
        {
            float val = this.GetValueAsFloat( property);

            if(_invertValue)
            {
                val = (1f -val);
            }

            // Example: a float property of 0.995 fires OnMaxValue. With _invertValue set, it
            // becomes 0.005 and fires OnMinValue instead. Values strictly between 0.01 and 0.99
            // fire neither event.
            if(val >= 0.99f)
            {
                if(OnMaxValue != null)
                {
                    OnMaxValue.Invoke();
                }
            }else if(val <= 0.01f)
            {
                if(OnMinValue != null)
                {
                    OnMinValue.Invoke();
                }
            }

           
            // Subtracts the offset, clamps to 0..1, then stretches the remaining span back to 0..1
            // before scaling by maxValue. Example with offset 0.2 and maxValue 1: 0.6 becomes 0.4,
            // and 0.4 × 1.25 = 0.5. Any value at or below 0.2 gives 0, and 1 stays 1.
            val = UnityEngine.Mathf.Clamp( val - offset, 0f, 1f);
            val *= (1f / (1f - offset));
            val *= this.maxValue;

            this._progress.SetProgress( val);

        }

        #endregion

        #region MonoBehaviour implementation

        void Update()
        {
        }
        #endregion

        /// <summary>
        /// Integer and bool properties become 0 or 1, so any positive integer counts as full.
        /// Double and float pass through unchanged and may lie outside 0..1 until CalculateValue
        /// clamps them. Any other type logs an error and reads as 0. Example: an int of 3 gives 1,
        /// and an int of -2 gives 0.
        /// </summary>
        private float GetValueAsFloat(GameProperty property)
        {
            if(property.Type == typeof(long))
            {
                // System.Convert.ToInt32 throws OverflowException for a long outside the int
                // range, so only values that fit in an int reach the sign test.
                if(System.Convert.ToInt32( (long)property.Value) > 0)
                {
                    return 1f;
                }
                return 0f;
            }else if(property.Type == typeof(int))
            {
                if((int)property.Value > 0)
                {
                    return 1f;
                }
                return 0f;
            }else if(property.Type == typeof(double))
            {
                return (float)(double)property.Value;
            }else if(property.Type == typeof(float))
            {
                return (float)property.Value;
            }else if(property.Type == typeof(bool))
            {
                if((bool) property.Value)
                {
                    return 1;
                }

                return 0;
            }

            Log.Error( "Unsupported type " + property.Type +" of property " + property.Name + " for LinkProgressToGameProperty",null);

            return 0f;
        }
    }

}
namespace PRIBEVAN
{
    /// <summary>
    /// Extension and factory methods for filtering collections, composing predicates, caching
    /// component checks and choosing the nearest object. Distances are compared as squared
    /// magnitudes throughout.
    /// </summary>
    public static class Match
    {
        /// <summary>
        /// With a null predicate, the input sequence itself is returned. Otherwise the whole
        /// sequence is enumerated at once into a new list, so later changes to the source do not
        /// alter the result.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<TSource> FindAll<TSource>(this System.Collections.Generic.IEnumerable<TSource> sources, System.Predicate<TSource> predicate) 
        {
            if(predicate == null)
            {
                return sources;
            }

            System.Collections.Generic.List<TSource> temp = new System.Collections.Generic.List<TSource>();

            foreach( TSource source in sources)
            {                   
                if( predicate( source))
                {                    
                    temp.Add( source);
                }
            }

            return temp;
        }

        /// <summary>
        /// Checks the predicate before the list. A null predicate returns the same list instance,
        /// even if it is null, while a null list with a real predicate gives a new empty list.
        /// Count is read once, so the predicate must not add or remove items.
        /// </summary>
        public static System.Collections.Generic.List<TSource> FindAll<TSource>(this System.Collections.Generic.List<TSource> sources, System.Predicate<TSource> predicate) 
        {
            if(predicate == null)
            {
                return sources;
            }

            System.Collections.Generic.List<TSource> temp = new System.Collections.Generic.List<TSource>();

            if(sources == null)
            {
                return temp;
            }

            for(int i = 0, sourcesLength = sources.Count; i < sourcesLength; i++)
            {
                TSource source = sources[i];
                if(predicate( source))
                {
                    temp.Add( source);
                }
            }

            return temp;
        }


        /// <summary>
        /// Returns the first element in index order that the predicate accepts. It returns null
        /// when the list is null, the predicate is null or nothing matches, exactly like the List
        /// FindMatch below.
        /// </summary>
        public static TSource FindMatchOrDefault<TSource>(this System.Collections.Generic.List<TSource> sources, System.Predicate<TSource> predicate) where TSource : class
        {
            if(sources == null)
            {
                
                return null;
            }

            if(predicate == null)
            {
                return null;
            }
            for(int i = 0, len  = sources.Count; i < len; i++)
            {
                TSource source = sources[i];
                if( predicate( source))
                {                    
                    return source;
                }
            }

            return null;
        }

        /// <summary>
        /// Stops enumerating at the first match. A null predicate returns null before the sequence
        /// is touched.
        /// </summary>
        public static TSource FindMatch<TSource>(this System.Collections.Generic.IEnumerable<TSource> sources, System.Predicate<TSource> predicate) where TSource: class
        {
            if(predicate == null)
            {
                return null;
            }

            foreach( TSource source in sources)
            {                   
                if( predicate( source))
                {                    
                    return source;
                }
            }

            return null;
        }

        public static TSource FindMatch<TSource>(this System.Collections.Generic.List<TSource> sources, System.Predicate<TSource> predicate) where TSource: class
        {
            if(sources == null)
            {                
                return null;
            }

            if(predicate == null)
            {
                return null;
            }
            for(int i = 0, len  = sources.Count; i < len; i++)
            {
                TSource source = sources[i];
                if( predicate( source))
                {                    
                    return source;
                }
            }

            return null;
        }

        /// <summary>
        /// Array form with the same null rules and first-match order as the List version;
        /// FindMatchOrDefault on arrays returns identical results.
        /// </summary>
        public static TSource FindMatch<TSource>(this TSource[] sources, System.Predicate<TSource> predicate) where TSource: class
        {
            if(sources == null)
            {
                return null;
            }

            if(predicate == null)
            {
                return null;
            }
            for(int i = 0, len  = sources.Length; i < len; i++)
            {
                TSource source = sources[i];
                if( predicate( source))
                {                    
                    return source;
                }
            }

            return null;
        }

        public static TSource FindMatchOrDefault<TSource>(this TSource[] sources, System.Predicate<TSource> predicate) where TSource: class
        {
            if(sources == null)
            {
                return null;
            }

            if(predicate == null)
            {
                return null;
            }
            for(int i = 0, len  = sources.Length; i < len; i++)
            {
                TSource source = sources[i];
                if( predicate( source))
                {                    
                    return source;
                }
            }

            return null;
        }


        /// <summary>
        /// Adds matching values in the order the dictionary enumerates its Values. Keys are never
        /// tested, and each call builds a new list.
        /// </summary>
        public static System.Collections.Generic.List<TValue> FindValues<TKey, TValue>(this System.Collections.Generic.IDictionary<TKey, TValue> dict, System.Predicate<TValue> predicate)
        {
            System.Collections.Generic.List<TValue> results = new System.Collections.Generic.List<TValue>();

            foreach( TValue val in dict.Values)
            {
                if(predicate(val))
                {
                    results.Add( val);
                }
            }

            return results;
        }

        // regular component checks
        public static bool HasComponent< TComponent>(this UnityEngine.Transform transform) where TComponent : UnityEngine.Component
        {
            // The generic and Transform overloads all lead to the GameObject/Type overload and
            // share its cache.
            return HasComponent( transform.gameObject, typeof( TComponent));
        }

        public static bool HasComponent<TComponent>(this UnityEngine.GameObject gameObject) where TComponent : UnityEngine.Component
        {
            return HasComponent( gameObject, typeof( TComponent));
        }

        public static bool HasComponent( this UnityEngine.Transform transform, System.Type componentType)
        {
            return HasComponent( transform.gameObject, componentType);
        }

        // store whether we have added the component before to speed up future checks.
        public static bool HasComponent(this UnityEngine.GameObject gameObject, System.Type componentType)
        {
            // The loaded check only logs; the lookup still runs and its result is cached.
            if(!Game.Instance.IsLoaded)
            {
                Log.Error("Game", "Game has not been loaded, its not safe to check this condition yet");
            }

            // The cache is keyed by instance ID, then by exact Type. The first query for a pair
            // calls GetComponent. Later queries for the same pair return the stored answer, even
            // if the object's components have changed since.
            int id = gameObject.GetInstanceID();

            var cache = Game.Instance.HasComponentCache;

            if(!cache.ContainsKey(id))
            {
                cache.Add( id, new System.Collections.Generic.Dictionary<System.Type, bool>());
            }

            if(cache[id].ContainsKey( componentType))
            {
                return cache[id][componentType];
            }

            // UnityEngine.Object converts implicitly to bool, giving false for a missing
            // component, so a miss is cached as false.
            bool contains = gameObject.GetComponent( componentType);

            cache[id][componentType] = contains;

            return contains;
        }
        
        // regular conditions

        public static bool Is<TComponent>(UnityEngine.Component component) where TComponent : UnityEngine.Component
        {
            // Is and IsNot wrap HasComponent, so they share its cache and its loaded-game log;
            // IsNot is the plain negation.
            return HasComponent<TComponent>( (component.gameObject));
        }

        public static bool Is<TComponent>(UnityEngine.Transform transform) where TComponent : UnityEngine.Component
        {
            return HasComponent<TComponent>( transform);
        }

        public static bool Is<TComponent>(UnityEngine.GameObject gameObject) where TComponent : UnityEngine.Component
        {
            return HasComponent<TComponent>( gameObject);
        }

        public static bool IsNot<TComponent>( UnityEngine.Component component) where TComponent : UnityEngine.Component
        {
            return !HasComponent<TComponent>( (component.gameObject));
        }

        public static bool IsNot<TComponent>( UnityEngine.Transform transform) where TComponent : UnityEngine.Component
        {
            return !HasComponent<TComponent>(transform);
        }

        public static bool IsNot<TComponent>( UnityEngine.GameObject gameObject) where TComponent : UnityEngine.Component
        {
            return !HasComponent<TComponent>( gameObject);
        }

        // generic condition
        public static System.Predicate<UnityEngine.GameObject> Where<TComponent>(System.Func<TComponent, bool> predicate) where TComponent: UnityEngine.Component
        {
            // Builds a GameObject predicate. A null object gives false silently, and an object
            // without TComponent logs an error and gives false; otherwise the supplied function
            // decides. It calls GetComponent directly and bypasses the HasComponent cache.
            return ( UnityEngine.GameObject obj) => 
            { 
                if(obj == null)
                {
                    return false;
                }

                TComponent comp = obj.GetComponent< TComponent>();

                if(comp != null)
                {
                          return predicate( comp);
                }

                Log.Error("Game","Gameobject '" + obj.name + "' does not have the component '" + typeof(TComponent) +"'", obj);


                return false;
            };
        }

        public static System.Predicate<UnityEngine.GameObject> If( bool conditions)
        {
            // Ignores the object apart from the null test: every non-null object gets the captured
            // constant.
            return ( UnityEngine.GameObject obj) => { return obj != null ? conditions : false;};
        }

        // Combine functions

        public static System.Predicate<T> Not<T>( params System.Predicate<T>[] predicates)
        {
            // True only when no predicate matches, and stops at the first match. With no
            // predicates at all, it returns true.
            return ( T item) => 
            { 
                foreach(System.Predicate<T> p in predicates)
                {
                    if(p( item))
                    {
                        return false;
                    }
                }

                return true;
            };
        }

        public static System.Predicate<T> All<T>( params System.Predicate<T>[] predicates)
        {
            // Stops at the first failing predicate. An empty set of predicates accepts everything.
            return ( T item) => 
            { 
                foreach(System.Predicate<T> p in predicates)
                {
                    if( !p( item))
                    {
                        return false;
                    }
                }

                return true;
            };
        }

        public static System.Predicate<T> Or<T>( params System.Predicate<T>[] predicates)
        {
            // Stops at the first match. An empty set of predicates rejects everything.
            return ( T item) => 
            { 
                foreach(System.Predicate<T> p in predicates)
                {
                    if(p( item))
                    {
                        return true;
                    }
                }

                return false;
            };
        }
        
        // Non physical

        public static TSource FindClosest<TSource>(this UnityEngine.Transform origin, System.Collections.Generic.IEnumerable<TSource> sources) where TSource: UnityEngine.Transform
        {
            // The two FindClosest overloads differ only in which argument is the extension
            // receiver.
            return FindClosestInternal<TSource>(sources, origin);
        }
        
        public static TSource FindClosest<TSource>(this System.Collections.Generic.IEnumerable<TSource> sources, UnityEngine.Transform origin) where TSource: UnityEngine.Transform
        {
            return FindClosestInternal<TSource>(sources, origin);
        }

        static TSource FindClosestInternal<TSource>(System.Collections.Generic.IEnumerable<TSource> sources, UnityEngine.Transform origin) where TSource: UnityEngine.Transform
        {
            if(sources == null)
            {
                return null;
            }
            
            if(origin == null)
            {
                return null;
            }

            // Squared distances rank the same as real ones without a square root. Strict < keeps
            // the earliest of equally near sources, so two sources both 3 units away return the
            // first one listed. An empty sequence gives null.
            TSource bestMatch = null;
            float dist = float.MaxValue;
            foreach( TSource source in sources)
            {
                float sqrDist = UnityEngine.Vector3.SqrMagnitude( origin.position - source.transform.position);
                    if(sqrDist < dist)
                {
                    bestMatch = source;
                    dist = sqrDist;
                }
            }
            
            return bestMatch;
        }

        // Physical
        public static bool TryFindClosest(UnityEngine.Transform origin, System.Collections.Generic.IEnumerable<UnityEngine.RaycastHit> hits, out UnityEngine.RaycastHit hit)
        {
            return TryFindClosestInternal( hits, origin, out hit);            
        }
        public static bool TryFindClosest(this System.Collections.Generic.IEnumerable<UnityEngine.RaycastHit> hits, UnityEngine.Transform origin, out UnityEngine.RaycastHit hit)
        {
            return TryFindClosestInternal( hits, origin, out hit);            
        }

        static bool TryFindClosestInternal(this System.Collections.Generic.IEnumerable<UnityEngine.RaycastHit> hits, UnityEngine.Transform origin, out UnityEngine.RaycastHit hit)
        {
            // hit is set to its default first, so the out value exists when nothing is found; an
            // empty sequence returns false. Distance is measured to each hit's contact point, not
            // to the transform of the object that was hit.
            hit = default(UnityEngine.RaycastHit);
            bool found = false;
            
            float distance = float.MaxValue;
            foreach( UnityEngine.RaycastHit comp in hits)
            {
                float sqrDist = UnityEngine.Vector3.SqrMagnitude( origin.position - comp.point);
                if(sqrDist < distance)
                {
                    found = true;
                    hit = comp;
                    distance = sqrDist;
                }
            }
            
            return found;
        }
        
        public static bool TryFindClosestMatch(this System.Collections.Generic.IEnumerable<UnityEngine.RaycastHit> hits, UnityEngine.Transform origin, out UnityEngine.RaycastHit hit, System.Predicate<UnityEngine.GameObject> predicate)
        {
            return TryFindClosestMatchInternal( hits, origin, out hit, predicate);            
        }

        public static bool TryFindClosestMatch(UnityEngine.Transform origin, System.Collections.Generic.IEnumerable<UnityEngine.RaycastHit> hits, out UnityEngine.RaycastHit hit, System.Predicate<UnityEngine.GameObject> predicate)
        {
            return TryFindClosestMatchInternal( hits, origin, out hit, predicate);            
        }
        
        static bool TryFindClosestMatchInternal(this System.Collections.Generic.IEnumerable<UnityEngine.RaycastHit> hits, UnityEngine.Transform origin, out UnityEngine.RaycastHit hit, System.Predicate<UnityEngine.GameObject> predicate)
        {
            hit = default(UnityEngine.RaycastHit);
            if(predicate == null)
            {
                return false;
            }
            
            bool found = false;
            float distance = float.MaxValue;
            foreach( UnityEngine.RaycastHit comp in hits)
            {
                float sqrDist = UnityEngine.Vector3.SqrMagnitude( origin.position - comp.point);
                // The predicate is called only for hits nearer than the best so far. A nearer hit
                // that fails the predicate leaves the distance unchanged, so a farther hit that
                // matches can still win.
                if(sqrDist < distance && predicate( comp.transform.gameObject))
                {
                    found = true;
                    hit = comp;
                    distance = sqrDist;
                }
            }
            
            return found;
        }

        // Non physical, returns gameobject
        
        public static UnityEngine.GameObject FindClosestMatch< TSource>(this UnityEngine.Transform trans, System.Collections.Generic.IEnumerable<TSource> sources, System.Predicate<UnityEngine.GameObject> predicate) where TSource: UnityEngine.Transform
        {
            return FindClosestMatchInternal( trans, sources, predicate);
        }
        
        public static UnityEngine.GameObject FindClosestMatch< TSource>(this System.Collections.Generic.IEnumerable<TSource> sources, UnityEngine.Transform trans, System.Predicate<UnityEngine.GameObject> predicate) where TSource: UnityEngine.Transform
        {
            return FindClosestMatchInternal( trans, sources, predicate);
        }
        
        static UnityEngine.GameObject FindClosestMatchInternal<TSource>(this UnityEngine.Transform trans, System.Collections.Generic.IEnumerable<TSource> sources, System.Predicate<UnityEngine.GameObject> predicate) where TSource: UnityEngine.Transform
        {
            if(sources == null)
            {                
                return null;
            }
            
            if(predicate == null)
            {
                return null;
            }

            if(trans == null)
            {
                return null;
            }

            // Position comes from each source's transform, and the predicate receives that
            // source's GameObject. The result is the GameObject of the nearest accepted source, or
            // null when none qualifies.
            var origin = trans.transform;

            TSource bestMatch = null;
            float dist = float.MaxValue;
            foreach( TSource source in sources)
            {
                float sqrDist = UnityEngine.Vector3.SqrMagnitude( origin.position - source.transform.position);
                if(sqrDist < dist 
                   && predicate( source.gameObject))
                {
                    bestMatch = source;
                    dist = sqrDist;
                }
            }

            if(bestMatch != null)
            {
                return bestMatch.gameObject;
            }
            
            return null;
        }

    }
}
namespace PRIBEVAN
{
    public class ActiveWithinRange : UnityEngine.MonoBehaviour
    {
    }
}
namespace PRIBEVAN
{
    /// <summary>
    /// Compares the transform each frame with the snapshot from the last recorded change, and
    /// exposes deltas, flags and virtual hooks for subclasses.
    /// </summary>
    public class MoveableBehaviour : ManagedBehaviour
    {
        private readonly UnityEngine.Vector3 Zero = UnityEngine.Vector3.zero;
        private readonly UnityEngine.Quaternion Identity = UnityEngine.Quaternion.identity;

        public bool IsMoving { get; private set; }

        public bool IsRotating { get; private set; }

        public bool IsLocallyScaling { get; private set; }

        public bool IsGloballyScaling { get; private set; }

        /// <summary>
        /// Local scaling alone does not count; only movement, rotation and global scaling set this
        /// flag.
        /// </summary>
        public bool HasTransformChanged
        {
            get
            {
                return IsMoving || IsRotating || IsGloballyScaling;
            }
        }



        private UnityEngine.Vector3 _lastPosition;
        private UnityEngine.Quaternion _lastRotation;
        private UnityEngine.Vector3 _lastLocalScale;
        private UnityEngine.Vector3 _lastGlobalScale;
        #region Behaviour implementation

        /// <summary>
        /// Snapshots the starting transform, so the first recorded change is measured from Awake.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();
            this._lastPosition = this.transform.position;
            this._lastRotation = this.transform.rotation;
            this._lastLocalScale = this.transform.localScale;
            this._lastGlobalScale = this.transform.lossyScale;
        }

        /// <summary>
        /// Static form that fits a delegate or predicate taking a MoveableBehaviour.
        /// </summary>
        static public bool IsMoveableMoving(MoveableBehaviour moveable)
        {
            return moveable.IsMoving;
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register<MoveableBehaviour>(this);
        }

        public virtual void Update()
        {
            if(transform.hasChanged)
            {
                // Unity sets Transform.hasChanged on any change to the transform, and the flag
                // stays set until code clears it. Clearing it here means next frame's test sees
                // only newer changes, and other scripts reading the same Transform see it cleared
                // too.
                transform.hasChanged = false;

                // Before the game is loaded, a change is consumed without recording it. The
                // deltas, flags and _last snapshot keep their values, so the first change after
                // loading is measured from the last recorded snapshot.
                if(Game.Instance.IsLoaded)
                {
                    TransformChanged();
                    OnTransformChanged();
                }
            }else
            {
                // The deltas are zeroed only on frames with no change. The Is* flags are cleared
                // on those frames as well.
                this.DeltaPos =  Zero;
                this.DeltaRot = Identity;
                this.DeltaLocalScale = Zero;
                this.DeltaGlobalScale = Zero;
                this.IsMoving = false;
                this.IsRotating = false;
                this.IsLocallyScaling = false;
                this.IsGloballyScaling = false;
            }

            // Runs every frame after the change handling, whether or not anything moved.
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
        }

        public UnityEngine.Vector3 DeltaPos { get; private set; }

        public UnityEngine.Quaternion DeltaRot { get; private set; }

        public UnityEngine.Vector3 DeltaLocalScale { get; private set; }

        public UnityEngine.Vector3 DeltaGlobalScale { get; private set; }

        void TransformChanged()
        {
            this.DeltaPos = transform.position - this._lastPosition;

            // current * DeltaRot gives the previous rotation. Unity's Vector3 and Quaternion
            // comparisons below are approximate, so very small changes can leave the flags false.
            this.DeltaRot = UnityEngine.Quaternion.Inverse(transform.rotation) * this._lastRotation;

            this.DeltaLocalScale = transform.localScale - this._lastLocalScale;
            this.DeltaGlobalScale = transform.lossyScale - this._lastGlobalScale;

            this.IsMoving = DeltaPos != Zero;
            this.IsRotating = DeltaRot != Identity;
            this.IsLocallyScaling = DeltaLocalScale != Zero;
            this.IsGloballyScaling = DeltaGlobalScale != Zero;

            // The hooks fire in a fixed order (position, rotation, local scale, global scale). The
            // snapshot is refreshed only afterwards, so the next frame compares against this
            // frame's transform.
            if(this.IsMoving)
            {
                OnPositionChanged( DeltaPos);
            }
            if(this.IsRotating)
            {
                OnRotationChanged( DeltaRot);
            }
            if(this.IsLocallyScaling)
            {
                OnLocalScaleChanged( DeltaLocalScale);
            }
            if(this.IsGloballyScaling)
            {
                OnGlobalScaleChanged( DeltaGlobalScale);
            }

            this._lastPosition = transform.position;
            this._lastRotation = transform.rotation;
            this._lastLocalScale = transform.localScale;
            this._lastGlobalScale = transform.lossyScale;
        }

        protected virtual void OnTransformChanged()
        {
        }
        protected virtual void OnPositionChanged(UnityEngine.Vector3 delta)
        {
        }
        protected virtual void OnRotationChanged(UnityEngine.Quaternion delta)
        {
        }
        protected virtual void OnLocalScaleChanged(UnityEngine.Vector3 delta)
        {
        }
        protected virtual void OnGlobalScaleChanged(UnityEngine.Vector3 delta)
        {
        }
        #endregion
    }


}

namespace PRIBEVAN
{
    /// <summary>
    /// Handles .bytes files with an empty Criteria. Each add, update, delete or move handler
    /// returns true without touching the file.
    /// </summary>
    public class BinaryPostProcessor : BaseFileTypePostProcessor
    {
        #region implemented abstract members of BaseFileTypePostProcessor

        public override string Criteria
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Extension
        {
            get
            {
                return ".bytes";
            }
        }

        public override bool OnAddOrUpdate(string path)
        {
            return true;
        }

        public override bool OnDelete(string path)
        {

            return true;
        }

        public override bool OnMove(string from, string to)
        {
            return true;
        }

        #endregion
    }
}

namespace PRIBEVAN
{
    /// <summary>
    /// Same shape as BinaryPostProcessor, but for the .csv extension; every handler simply returns
    /// true.
    /// </summary>
    public class CSVPostProcessor : BaseFileTypePostProcessor
    {
        #region implemented abstract members of BaseFileTypePostProcessor

        public override string Criteria
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Extension
        {
            get
            {
                return ".csv";
            }
        }

        public override bool OnAddOrUpdate(string path)
        {
            return true;
        }

        public override bool OnDelete(string path)
        {

            return true;
        }

        public override bool OnMove(string from, string to)
        {
            return true;
        }

        #endregion
    }
}

namespace PRIBEVAN
{
    /// <summary>
    /// Covers the .json extension with an empty Criteria, and accepts every add, update, delete and
    /// move by returning true.
    /// </summary>
    public class JsonPostProcessor : BaseFileTypePostProcessor
    {
        #region implemented abstract members of BaseFileTypePostProcessor

        public override string Criteria
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Extension
        {
            get
            {
                return ".json";
            }
        }

        public override bool OnAddOrUpdate(string path)
        {
            return true;
        }

        public override bool OnDelete(string path)
        {
            return true;
        }

        public override bool OnMove(string from, string to)
        {
            return true;
        }

        #endregion
    }
}
