using PRIBEVAN.Commands;
using PRIBEVAN.Storage;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PRIBEVAN.Events
{
	[Serializable]
	public class GameEvent : IGameEvent
	{ 
		public const string Undefined = "Undefined";
		public const string PropertyPrefixForNiceName = "Event/";
		
		/*
		 * 	The parent events of this game event; the events that cause this event to be set off
		 */
		[JsonProperty("Hooks")]
		internal List<string> _parentEvents = null;
	
		/*
		 * 	The child events this event will invoke when it is fired
		 */
		[JsonProperty("Children")]
		internal List<string> _childEvents = null;
	
		/*
		 * 	The delayed child events this event will invoke when it is fired
		 */
		[JsonProperty("DelayedChildren")]
		internal List<DelayedEvent> _delayedChildEvents = null;
	
		/*
		 *	All run on goals these event invokes
		 */
		[JsonProperty("Goals")]
		internal List<string> _goals = null;
	
		/*
		 * 	Keys to values stored in global properties, that will be set, when the game event is fired.
		 * 	--> Override these values
		 * 	--> Example: Setting a state: 'HasFiredEvent2' := false, after 'Event1' has fired to restrict fires
		 */
		[JsonProperty("Set")]
		internal List<GameProperty> _set = null;
		
		/*
		 * 	Keys to values stored in global properties, that will be added, when the game event is fired.
		 * 	--> Add to these values, i.e. hold its ORIGINAL, but change by the added amount
		 * 	--> Example: Increment an achievement by 1: GlobalProperties.Add(achievement, 1)
		 */
		[JsonProperty("Add")]
		internal List<GameProperty> _add = null;
			
		/*
		 * 	bool variables contained in GameProperties that will be toggle: TRUE := FALSE / FALSE := TRUE
		 * 	--> Example: Setting a state: 'HasFiredEvent2' := false, after 'Event1' has fired to restrict fires
		 */
		[JsonProperty("Toggle")]
		internal List<string> _toggle = null;
		
		/*
		 * 	Animator variables on the target, that will be set, when the game event is fired.
		 * 	--> Override these values
		 */
		[JsonProperty("AnimVarSet")]
		internal List<GameProperty> _animSet = null;
		
		/*
		 * 	Animator variables on the target, that will be added to, when the game event is fired.
		 * 	--> Add to these values, i.e. hold its ORIGINAL, but change by the added amount
		 */
		[JsonProperty("AnimVarAdd")]
		internal List<GameProperty> _animAdd = null;
			
		/*
		 * 	bool animator variables on the target that will be toggled: TRUE := FALSE / FALSE := TRUE
		 */
		[JsonProperty("AnimVarToggle")]
		internal List<string> _animToggle = null;
		
		/*
		 * 	Conditions that must hold before the game event can be invoked manually
		 */
		[JsonProperty("Triggers")]
		public List<EventTrigger> _triggers = null;
	
		/*
		 * 	Conditions that must hold before the game event can be invoked by its parent when triggered
		 */
		[JsonProperty("Restrictions")]
		public List<EventCondition> _restrictions = null;

		public bool IsInCategory(string category)
		{
			return StringExtensions.EqualsInvariant(Category, category);
		}

		public bool IsSpecificType(Type type)
		{
			return GetType() == type;
		}

		/// <summary>
		/// True only for interfaces derived from IGameEvent other than the two base interfaces
		/// themselves.
		/// </summary>
		public static bool IsObserveableGameEventInterface<TGameEventTypeInterface>() where TGameEventTypeInterface : IGameEvent
		{
			return typeof(TGameEventTypeInterface).IsInterface
				&& typeof(TGameEventTypeInterface) != typeof(IObserveableGameEvent)
				&& typeof(TGameEventTypeInterface) != typeof(IGameEvent);
		}

		/// <summary>
		/// Treats null, the empty string and the "Undefined" marker alike as unset.
		/// </summary>
		public static bool IsNullOrUndefined(string s)
		{
			return string.IsNullOrEmpty(s) || s == Undefined;
		}

		#region Properties
				
		[JsonProperty]
		public string Name { get; set; }
		
		[JsonProperty]
		public string Category { get; set; }  
	
		[JsonProperty]
		public int Priority { get; set; }
	
		[JsonProperty]
	    public float Delay { get; private set; }

		[JsonProperty]
	    public float ChildDelay { get; private set; }
		
		/*
		 * 	This method is used to check if the event has children, and hence also if a pooled behaviour is required to invoke the event
		 */
		public bool HasChildren()
		{
			// Delayed children count as children too, so an event with only delayed children still
			// needs a pooled behaviour.
			return ChildCount != 0 || DelayedChildCount != 0;
		}
		#endregion
	    #region Abstractions
	    /*
	     * 	Release mode function for user-defined checks that ensure that the event can actually fire.
		 *	Is overriden by special game event implementations to perform editor-specific checks
	     */
		public virtual bool CanInvoke()
		{
			return true;
		}
		
		/*
		 * 	Convenience method, to perform the core of each event implementation when fired
		 * 	Expects an implementation specific implementation of the functionality
		 */
		protected virtual bool InvokeInternal()
	    {
			return true;
		}
		/// <summary>
		/// Runs in a fixed order: resolve the invoker and target, then CanInvoke, then OnPreFire,
		/// then InvokeInternal, and OnPostFire only on success. OnPreFire's goals, property writes
		/// and animator writes are applied before InvokeInternal and are not undone if it returns
		/// false.
		/// </summary>
		internal bool Invoke(object invoker)
		{
		    // Try set up required invocation targetting information
		    if (!HasInvokerRequirements(invoker))
		    {
		        return false;
		    }
		    
		    // Safeguard: ensure that the event is in a state in which it can be safely invoked
		    // This method should be overriden in all implementations which execute editor-specific code
		    // to perform editor-only checks to report whether firing the event will be valid
		    if (!CanInvoke())
		    {
		        Log.Warn("Events", "Invalid invocation for game event: '" + Name + "' of firing type: '" + Firing.ToString() + "'.");
		        return false;
		    }
		    
			// 	Set up the game for the event, i.e. take global actions
			OnPreFire();
			
			// 	Invoke with implementation-specific code (overriden by implementations)
	        bool retValue = InvokeInternal();
	        
	        // InvocationCount rises only when InvokeInternal returns true, so HasFired stays false
	        // after a failed invocation even though goals and properties were already changed.
	        if (true == retValue)
	        {
	            // Execute any code that is dependent on whether the internal logic succeeded, e.g. the tracking of state for play-only-once events
	            OnPostFire();
	            return retValue;
	        }
	        Log.Error("Events", "Failed to invoke game event, please check the error log for the specific GameEvent error");
			return retValue;
		}
        /// <summary>
        /// Goals start first, then global properties, then animator variables. Animator variables
        /// need Target, which HasInvokerRequirements sets before this runs.
        /// </summary>
        internal virtual void OnPreFire()
        {
            StartGoalsRunning();
            SetGameProperties();
            SetAnimatorVariables();
        }
		
	    [JsonIgnore]
	    public bool HasFired
	    {
	        // Derived from the in-memory counter; InvocationCount is not marked JsonIgnore, unlike
	        // the other runtime state.
	        get { return InvocationCount != 0; }
	    }
	    
	    public int InvocationCount { get; private set; }
	    
        [JsonIgnore]
	    public string FiredPropertyName
	    {
	        get { return "Fired" + Name; }
	    }
	    
        [JsonIgnore]
	    public string HasFiredPropertyName
	    {
	        get { return "HasFired" + Name; }
	    }

        internal virtual void OnPostFire()
        {
            InvocationCount++;
        }

		#endregion
	    #region Serialisation
	    /*
	     * 	Makes sure that a serialised event with NO defined child or game properties do NOT crash the game
	     */
        private void Initialise()
	    {
	        if (_childEvents == null)
			{
				_childEvents = new List<string>();
			}
			if (_delayedChildEvents == null)
			{
				_delayedChildEvents = new List<DelayedEvent>();
			}
			if (_parentEvents == null)
			{
				_parentEvents = new List<string>();
			}
			if (_goals == null)
			{
				_goals = new List<string>();
			}
			if (_set == null)
			{
				_set = new List<GameProperty>();
			}
			if (_add == null)
			{
				_add = new List<GameProperty>();
			}
			if (_toggle == null)
			{
				_toggle = new List<string>();
			}
			if (_triggers == null)
			{
				_triggers = new List<EventTrigger>();
			}
			if (_restrictions == null)
			{
				_restrictions = new List<EventCondition>();
			}
			if (_animSet == null)
			{
				_animSet = new List<GameProperty>();
			}
			if (_animAdd == null)
			{
				_animAdd = new List<GameProperty>();
			}
			if (_animToggle == null)
			{
				_animToggle = new List<string>();
			}
			OnInitialise();
	    }
        
		protected virtual void OnInitialise()
		{
		}
		
	    /*
	     * 	prepares the event for the game
         */
	    public void PreProcess()
	    {
	        Initialise();
	        
	        foreach (GameProperty p in Set)
			{
                p.PreProcess();
			}
			foreach (GameProperty p in Add)
			{
                p.PreProcess();
			}
			foreach (GameProperty p in AnimVarSet)
			{
                p.PreProcess();
			}
			foreach (GameProperty p in AnimVarAdd)
			{
                p.PreProcess();
			}
	        foreach (var cond in Triggers)
	        {
	            cond.PreProcess();
	        }
	        foreach (var cond in Restrictions)
	        {
	            cond.PreProcess();
	        }
	        OnPreProcess();
		}
	    protected virtual void OnPreProcess()
	    {
	    }
		
	    /*
	     * 	runtime call to load the initial game state from the serialised data
	     */
		public void Process()
	    {
	        Initialise();

			foreach (GameProperty p in Set)
			{
                p.Process();
			}
			foreach (GameProperty p in Add)
			{
                p.Process();
			}
			foreach (GameProperty p in AnimVarSet)
			{
                p.Process();
			}
			foreach (GameProperty p in AnimVarAdd)
			{
                p.Process();
			}
            // Owner is set to the event's Name after each condition's Process call, so Name must
            // already be loaded when Process runs.
            foreach (var cond in Triggers)
	        {
	            cond.Process();
	            cond.Owner = Name;
	        }
	        foreach (var cond in Restrictions)
	        {
	            cond.Process();
	            cond.Owner = Name;
            }
	        OnProcess();
		}
	    protected virtual void OnProcess()
	    {
	    }
	    
	    public void PostProcess()
	    {
	        OnPostProcess();
	    }
	    protected virtual void OnPostProcess()
	    {
	    }
		
		/*
		 * 	Verify Goals get run
		 * 	Verify valid reciprocal parent-child relationships
		 */
	    [System.Diagnostics.Conditional("UNITY_EDITOR")]
        private void PostProcessInEditor()
        {
            foreach (var goal in Goals)
            {
                Log.ErrorIf("Event", !GameRules<FrameworkRules>.Contains<IGoal>(goal),
                    "Could not find the goal '" + goal + "' within GoalRules. This goal MAY NOT be run within in event '" + Name + "'. Known goals include: " + String.Join(", ", GameRules<FrameworkRules>.Instance.GetKeys<IGoal>()), null);
            }
            // Walks backwards so that entries can be removed while looping. Only an entry that
            // does not resolve to a GameEvent is reported.
            for (int i = _parentEvents.Count-1; i >= 0;i--)
            {
                var parent = _parentEvents[i];
                if (!(GameRules<FrameworkRules>.Get<IGameEvent>(parent, false) is GameEvent))
                {
                    // This checks whether the whole list contains Name, not whether the current
                    // entry is Name.
                    if (_parentEvents.Contains(Name))
                    {
                        Log.Error("Event", "Event '" + Name + "' referenced itself as its parent, recursion is not allowed, removing the reference");
                    }
                    else
                    {
                        Log.Error("Event", "Event '" + Name + "'s 'Parent '" + parent + "' does not exist, removing the reference");
                    }
                }
            }
            for (int i = _childEvents.Count-1; i >= 0; i--)
            {
                var child = _childEvents[i];
                if (!(GameRules<FrameworkRules>.Get<IGameEvent>(child, false) is GameEvent))
                {
                    if (_childEvents.Contains(Name))
                    {
                        Log.Error("Event", "Event '<b>" + Name + "<b>' referenced itself as its child, recursion is not allowed, removing the reference");
                    }
                    else
                    {
                        Log.ErrorIf("Event", GameRules<FrameworkRules>.Get<IGameEvent>(child, false) != null, "Event '" + Name + "' exists! ", null);
                        Log.Error("Event", "Event '<b>" + Name + "</b>'s 'Child '<b>" + child + "</b>' does not exist, removing the reference");
                    }
                }
            }
        }
		#endregion
	    #region Variables
        /*
		 * 	What event this game event can be fired into
		 */
		[JsonProperty]
		internal virtual EventFiring Firing { get; private set; }
		
		/*
		 * 	How it fires its child relative to gamestate
		 */
		[JsonProperty]
		internal virtual ChildEventHandling ChildHandling { get; private set; }

		[JsonProperty]
		internal InvocationTarget Targetting { get; set; }
		
		[JsonIgnore]
		public IEnumerable<string> ParentEvents
		{
			get { return _parentEvents; }
		}
	    
	    [JsonIgnore]
	    public int ParentCount
	    {
	        get { return _parentEvents.Count; }
	    }
	    
	    [JsonIgnore]
		public IEnumerable<string> ChildEvents
		{
			get { return _childEvents; }
		}
	    
	    [JsonIgnore]
	    public int ChildCount
	    {
	        get { return _childEvents.Count; }
	    }
		
		[JsonIgnore]
		public IEnumerable<DelayedEvent> DelayedChildEvents
		{
			get { return _delayedChildEvents; }
		}
	    
	    [JsonIgnore]
	    public int DelayedChildCount
	    {
	        get { return _delayedChildEvents.Count; }
	    }
		
		[JsonIgnore]
		public IEnumerable<string> Goals
		{
			get { return _goals; }
		}
		
	    [JsonIgnore]
	    public int GoalCount
	    {
	        get { return _goals.Count; }
	    }

		[JsonIgnore]
		public IEnumerable<GameProperty> Set
		{
			get { return _set; }
		}

		[JsonIgnore]
		public IEnumerable<GameProperty> Add
		{
			get { return _add; }
		}

		[JsonIgnore]
		public IEnumerable<string> Toggle
		{
			get { return _toggle; }
		}

		[JsonIgnore]
		public IEnumerable<GameProperty> AnimVarSet
		{
			get { return _animSet; }
		}

		[JsonIgnore]
		public IEnumerable<GameProperty> AnimVarAdd
		{
			get { return _animAdd; }
		}

		[JsonIgnore]
		public IEnumerable<string> AnimVarToggle
		{
			get { return _animToggle; }
		}

		[JsonIgnore]
		public IEnumerable<EventTrigger> Triggers { get { return _triggers; } }

		[JsonIgnore]
		public IEnumerable<EventCondition> Restrictions { get { return _restrictions; } }

		#region Extra context - can only be determined at runtime

	    [JsonIgnore]
	    protected object Invoker { get; private set; }
	    [JsonIgnore]
	    protected ManagedBehaviour InvokingBehaviour { get; private set; }
        
        [JsonIgnore]
        public Behaviour Target { get; private set; }
		#endregion
		#endregion
		
		#region Methods
		internal bool HasParent()
		{
			return ParentCount != 0;
		}

		/// <summary>
		/// Conditional on UNITY_EDITOR: outside the editor, calls to this method and the other
		/// Add/Remove methods below are removed entirely, arguments included.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		internal void AddChild(string child)
		{
			// A self-reference is refused, and a duplicate is ignored without logging.
			if (StringExtensions.EqualsInvariant(child, Name))
			{
				Log.Error("Event", "Recursion is forbidden '" + child + "'");
				return;
			}
			if (_childEvents.Contains(child))
			{
				return;
			}
			_childEvents.Add(child);
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		internal void RemoveChild(string child)
		{
			if (_childEvents.Contains(child))
			{
				_childEvents.Remove(child);
			}
			else
			{
				Log.Error("Event", "Couldn't remove child event, since the event '" + Name + "' did not have child called '" + child + "'");
			}
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		internal void AddDelayedChild(string childName, float delay)
		{
			// ensure the child can't be of the same name
			if (StringExtensions.EqualsInvariant(childName, Name))
			{
				Log.Error("Event", "Recursion is forbidden '" + childName + "'");
				return;
			}
			
			// ensure that there is only one child item in the list
			if (_delayedChildEvents.ContainsNamed(childName))
			{
			    return;
			}
			
			// all checks succeeded, add the item
			var parent = new DelayedEvent()
			{
				Name = childName,
				Delay = delay
			};
			_delayedChildEvents.Add(parent);
		}
		
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		internal void AddParent(string parent)
		{
			// ensure the parent can't be of the same name
			if (StringExtensions.EqualsInvariant(parent, Name))
			{
				Log.Error("Event", "Recursion is forbidden '" + parent + "'");
				return;
			}
			
			// ensure that there is only one parent item in the list
            if (!_parentEvents.Contains(parent))
			{
			    _parentEvents.Add(parent);
			}
		}
		
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		internal void RemoveParent(string parent)
		{
			if (_parentEvents.Contains(parent))
			{
				_parentEvents.Remove(parent);
			}
			else
			{
				Log.Error("Event", "Couldn't remove parent event, since the event '" + Name + "' did not have parent called '" + parent + "'");
			}
		}

		internal bool HasGameProperties()
		{
			// IsNullOrEmpty lets this work before Initialise has run.
			return !_set.IsNullOrEmpty() || !_add.IsNullOrEmpty() || !_toggle.IsNullOrEmpty();
		}

		internal bool HasAnimatorVars()
		{
			return !_animSet.IsNullOrEmpty() || !_animAdd.IsNullOrEmpty() || !_animToggle.IsNullOrEmpty();
		}
		
		internal bool RequiresInvocationTarget()
		{
			return Targetting != InvocationTarget.None;
		}
		
		/// <summary>
		/// With Targetting None this returns true before Invoker, InvokingBehaviour or Target are
		/// assigned, so they keep whatever a previous invocation left in them.
		/// </summary>
		internal bool HasInvokerRequirements(object invoker)
		{
		    if (Targetting == InvocationTarget.None)
		    {
		        return true;
		    }
		    if (invoker == null)
		    {
			    Log.Error("Events", "Could not invoke the game event '" + Name + "' since the invoker was null. Please tell us what is firing this event!");
			    return false;
		    }
            // Invoker is stored before the ManagedBehaviour check, so a rejected invoker still
            // stays in Invoker.
            Invoker = invoker;
		    
		    // Ensure that the invoker is a behaviour, since we need the behaviour to fetch local scripts
		    InvokingBehaviour = invoker as ManagedBehaviour;
            // Any invoker that is not a ManagedBehaviour fails here, even though Invoker already
            // holds it.
            if (InvokingBehaviour == null)
            {
			    Log.Error("Events", "Could not invoke the game event '" + Name + "', since it required an invoker, but that invoker was a ManagedBehaviour, got type: '" + Invoker.GetType() + "'");
			    return false;
            }
		    
		    // Setup target
		    var t = default (UnityEngine.Behaviour);
	        // Target is only overwritten on success; when lookup fails the earlier Target remains.
	        if (TryGetTarget(out t))
	        {
	            Target = t;
	        }
	        else
	        {
			    Log.Error("Events", "Failed invocation for game event: '" + Name + "' of firing type: '" + Firing.ToString() + "', since a target could not be set");
			    return false;
	        }
		    return true;
		}
		/// <summary>
		/// Returns an empty string instead of throwing when the index is out of range, so callers
		/// must treat an empty string as missing.
		/// </summary>
		internal string GetChild(int index)
		{
			if (!_childEvents.ExistsAt(index))
			{
				Log.Error("Event", "No child exists at index '" + index + "' on the game event: '" + Name + "'");
				return string.Empty;
			}
				
			return _childEvents[index];
		}

		#region Private Helpers

		private void StartGoalsRunning()
		{
		    if (GoalCount == 0)
		    {
		        return;
		    }
            // Goals need InvokingBehaviour, which is only set for events whose Targetting is not
            // None, so goals of an untargetted event log this error and are skipped.
            Log.ErrorIf("Event", InvokingBehaviour == null, "Goals can only be run from the invoking behaviour, there was none for this event '" + Name + "'", null);
		    if (InvokingBehaviour == null)
		    {
		        return;
		    }
            // Goals are looked up by name among those found from the invoking behaviour. A name
            // that is not found is logged and skipped, and the remaining goals still run.
            var goals = Goal.FindAllGoals(InvokingBehaviour);
            Log.ErrorIf("Event", goals.IsNullOrEmpty(), "Could not find any goals on the invoking gameobject '" + InvokingBehaviour.gameObject.name + "'. Components that are goals must implement the IGoal interface", InvokingBehaviour.gameObject);
            foreach (var desiredGoal in Goals)
            {
                var actualGoal = goals.FindNamed<IGoal>(desiredGoal, false);
                if (actualGoal != null)
                {
                    actualGoal.Run();
                }
                else // still checked for added user readability
                {
                    Log.Error("Events", "Could not find goal '" + desiredGoal + "' on the invoking gameobject '" + InvokingBehaviour.gameObject.name + "'. Components that are goals must implement the IGoal interface", InvokingBehaviour.gameObject);
                }
            }
		}
		
		/// <summary>
		/// Set is applied before Add, and Add before Toggle. A key listed in both Set and Add
		/// therefore ends at the set value plus the added amount.
		/// </summary>
		private void SetGameProperties()
		{
			if (!HasGameProperties())
			{
				return;
			}
			
			foreach (var p in Set)
			{
				AbstractGameProperties<GlobalProperties>.Set<object>(p.Name, p.Value);
			}
			foreach (var p in Add)
			{
				AbstractGameProperties<GlobalProperties>.Add<object>(p.Name, p.Value);
			}
			foreach (var p in Toggle)
			{
				AbstractGameProperties<GlobalProperties>.Toggle(p);
			}
		}
		
		private void SetAnimatorVariables()
		{
			if (!HasAnimatorVars())
			{
				return;
			}
			// Without a target the animator variables are skipped silently, unlike a target that
			// has no Animator, which is logged.
			if (Target == null)
			{
				return;
			}
			var animator = Target.GetComponent<Animator>();
			if (animator == null)
			{
			    Log.Error("Event", "Couldn't set animation variables in event: '" + Name + "', since the target did not have an Animator", Target.gameObject);
			    return;
            }
	        foreach (var p in AnimVarSet)
	        {
	            animator.SetVar(p);
	        }
			foreach (var p in AnimVarAdd)
			{
                animator.AddToVar(p);
			}
			foreach (var p in AnimVarToggle)
			{
                animator.ToggleVar(p);
			}
		}

		/// <summary>
		/// Requires InvokingBehaviour, even for Player and Camera targets, because it returns false
		/// before looking at Targetting.
		/// </summary>
		private bool TryGetTarget(out Behaviour target)
		{
			target = default (Behaviour);
			
			if (InvokingBehaviour == null)
			{
			    return false;
			}
		    
		    ITargetComponent targettedBehaviour;
			switch (Targetting)
			{
				case InvocationTarget.Invoker:
					target = InvokingBehaviour;
					break;
					
				case InvocationTarget.Player:
					target = Game.Player;
					break;
				
				case InvocationTarget.Camera:
					target = Game.WorldCamera;
					break;
					
				// The invoker must implement ITargetComponent and have a non-null TargetComponent;
				// otherwise the event cannot fire.
				case InvocationTarget.Target:
	                targettedBehaviour = InvokingBehaviour as ITargetComponent;
	                if (targettedBehaviour == null)
	                {
					    Log.Error("Event", "Target did not implement the interface '" + typeof (ITargetComponent) + "', the event will not be able to invoke without a target!", InvokingBehaviour);
					    return false;
	                }
	                if (targettedBehaviour.TargetComponent == null)
	                {
					    Log.Error("Event", "Target component's target property was null, the event will not be able to invoke without a target!", InvokingBehaviour);
					    return false;
	                }
	                target = targettedBehaviour.TargetComponent;
					break;
					
				// A new InvocationTarget value fails here until a case is added for it.
				default:
					Log.Error("Event", "Invocation target is not implemented " + Targetting.ToString());
					return false;
			}
			return true;
		}
		#endregion
		#endregion
	}

	/*
	 *	Stuff that eventually will need to be handled within a game event implementation for DelayedEvent support
	 */
	public class GameEventInvocationInfo : INamed
	{
	    string _name;
	    public string Name
	    {
	        get { return _name; }
	        // The setter only logs an error and ignores the value; the name is fixed by the
	        // constructor.
	        set { Log.Error("Events", "Forbidden operation"); }
	    }
		internal float ExecutingAfterDelay;
		internal int InvokerID;
		internal string InvokerPersistentID;
		internal bool IsValid;

		/// <summary>
		/// Records what a delayed event needs to fire later. IsValid becomes false when a required
		/// invoker is null, pooled, persistent without an ID, or not IUnique; InvokerID stays -1
		/// when no invoker is needed.
		/// </summary>
		public GameEventInvocationInfo(GameEvent gameEvent, float delay, object invoker)
		{
		    _name = gameEvent.Name;
			ExecutingAfterDelay = delay;
			
			IsValid = true;
			InvokerID = -1;
			if (gameEvent.Targetting != InvocationTarget.None)
			{
				if (invoker == null)
				{
					Log.Error("Events", "Game event '" + gameEvent.Name + "' required an invoker but recieved null!");
					IsValid = false;
					return;
				}
				else if (invoker is IPooled)
				{
					Log.Error("Events", "Forbidden! Delayed event referenced a pooled object as its invoker. Pooled objects are forbidden from firing events (until we can achieve this safely), since they are not guarenteed to be valid when the delayed event is eventually executed.", null);
					IsValid = false;
				}
					
				if (invoker is IPersistant)
				{
					IPersistant persistantInvoker = invoker as IPersistant;
					if (!String.IsNullOrEmpty(persistantInvoker.PersistantInstanceID))
					{
						InvokerPersistentID = persistantInvoker.PersistantInstanceID;
					}
					else
					{ 
						Log.Error("Events", "Delayed event CANNOT be saved between game-saves, since its invoker is null");
						IsValid = false;
					}
				}
				// Unlike the pooled and persistent checks, a missing IUnique leaves IsValid false
				// without any log.
				IUnique behaviour = invoker as IUnique;
				if (behaviour != null)
				{
                    InvokerID = behaviour.GetInstanceID();
				}
				else
				{
					IsValid = false;
				}
			}
		}
	}
}
