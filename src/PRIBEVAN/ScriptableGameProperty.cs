using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN
{
	/// <summary>
	/// Model used to create game properties at runtime via editor scripting.
	/// Useful when overriding certain properties for a game mode.
	/// </summary>
	[Model.DataModel]
	public class ScriptableGameProperty : GameProperty
	{
		/// <summary>
		/// The name of the event that this property fires.
		/// </summary>
		[JsonProperty("Fires")]    private string _firesEvent { get; set; }
		/// <summary>
		/// If <c>true</c>, the property value changes <b>only</b> when this event is fired.
		/// <b>It does not change when the conditions change.</b>
		/// </summary>
		[JsonProperty("OnEventFired")]    private string _triggeredOnEventFired { get; set; }
		/// <summary>
		/// Conditions to do a boolean comparison.
		/// </summary>
		[JsonProperty("Conditions")]
		private List<GamePropertyCondition> _conditions { get; set; }
		/// <summary>
		/// Operators to do Boolean operation on conditions.
		/// </summary>
		[JsonProperty("Operators")]
		private List<LogicGateOperator> _operators { get; set; }

		/// <summary>
		/// If this property is triggered on a event, rather than a value change;
		/// </summary>
		/// <seealso cref="_triggeredOnEventFired"/>
		[JsonIgnore]
		public bool IsTriggeredOnEvent { get => !string.IsNullOrEmpty(_triggeredOnEventFired); }

		/// <summary>
		/// Creates a black scriptable game property. Populate this game property with data using
		/// the <see cref="IGameProperty.Initialisation(System.Collections.Generic.IEnumerable{GameProperty},object,IGameProperties,System.Action{IGameProperty},bool,bool,bool)"/>.
		/// </summary>
		public static ScriptableGameProperty Create(string name, string firesEvent
			, string triggeredOnEvent
			, List<GamePropertyCondition> conditions
			, List<LogicGateOperator> operators
		)
		{
			// Scriptable properties are always boolean and writable, and they start as true until
			// the conditions are first evaluated.
			var scriptable 						= new ScriptableGameProperty();
			scriptable.Name 					= name;
			scriptable.Value 					= true;
			scriptable.Type 					= typeof(bool);
			scriptable.Access					= PropertyAccess.Write;
			scriptable._firesEvent 				= firesEvent;
			scriptable._triggeredOnEventFired 	= triggeredOnEvent;
			scriptable._conditions 				= conditions;
			scriptable._operators 				= operators;
			
			// ConditionsPass reads one operator per condition by index; a condition without an
			// operator only sets the result. This only logs and does not stop.
			Log.ErrorIf("Property", operators.Count < conditions.Count
				, $"Not enough operators '{operators.Count}' for conditions '{conditions.Count}' in property '{name}'");
			scriptable.PreProcess();
			
			// PreProcess has already run each condition once, so here every condition is
			// pre-processed a second time.
			foreach (var condition in scriptable._conditions)
			{
				condition.PreProcess();
			}

			return scriptable;
		}

		public override void PreProcess()
		{
			base.PreProcess();

			if (_conditions == null)
			{
				return;
			}
			
			foreach (var condition in _conditions)
			{
				condition.PreProcess();
			}
		}

		public override void Process()
		{
			base.Process();

			if (_conditions == null)
			{
				return;
			}
			
			foreach (var condition in _conditions)
			{
				condition.Process();
			}
		}

		/// <summary>
		/// Subscriptions happen here rather than in Create, so the referenced properties must
		/// already exist in GlobalProperties by the time this runs.
		/// </summary>
		public override void PostProcess()
		{
			base.PostProcess();
			
			if (_conditions != null)
			{
				foreach (var condition in _conditions)
				{
					if (!GlobalProperties.Has(condition.Name))
					{
						Log.Error("Property", $"Scriptable property's '{Name}' condition does not exist by the name: '{condition.Name}'");
						continue;
					}

					GlobalProperties.Instance[condition.Name].Register(OnChanged);
				}
			}
			if (!string.IsNullOrEmpty(_triggeredOnEventFired))
			{
				GameEventService.AddListener(_triggeredOnEventFired, EventFired);
			}
		}
		
		/// <summary>
		/// Evaluates the conditions only when the event fires, and writes true or false to both the
		/// global table and this property.
		/// </summary>
		private void EventFired(string eventName)
		{
			if (!eventName.EqualsInvariant(_triggeredOnEventFired))
			{
				Log.Error("Property", $"Event does not match, huh");
				return;
			}
			if (ConditionsPass())
			{
				InvokeChange(true);
			}
			else
			{
				InvokeChange(false);
			}
		}

		/// <summary>
		/// For event-driven properties a condition change can only turn the value off; turning it
		/// on waits for the next event.
		/// </summary>
		private void OnChanged(GameProperty property)
		{
			if (IsTriggeredOnEvent)
			{
				if (!ConditionsPass())
				{
					InvokeChange(false);
				}
				return;
			}

			if (ConditionsPass())
			{
				InvokeChange(true);
			}
			else
			{
				InvokeChange(false);
			}
		}

		/// <summary>
		/// Writes the global entry first and then this instance, so listeners on either one see the
		/// new value.
		/// </summary>
		public void InvokeChange(bool value)
		{
			GlobalProperties.Set(Name, value);
			Set(value);
		}
		
		/// <summary>
		/// Whether all conditions collectively pass.
		/// </summary>
		private bool ConditionsPass()
		{
			if (_conditions == null)
			{
				return true;
			}
			
			bool conditionPassed = true;
			for (int index = 0; index < _conditions.Count; index++)
			{
				var condition 	= _conditions[index];
				var op 		= index < _operators.Count ? _operators[index] : (LogicGateOperator?)null;

				if (!GlobalProperties.Has(condition.Name))
				{
					Log.Error("Property", $"Game Property '{Name}' condition does not exist in game properties: {condition.Name}");
					continue;
				}
				var property = GlobalProperties.Instance[condition.Name];
				bool result		= property.Evaluate(condition);

				// We return to preserve ( A && B || C ) -- Order of a boolean operation is important here.
				if (result && op == LogicGateOperator.Or)
				{
					return true;
				}
				if (!result && op == LogicGateOperator.And)
				{
					return false;
				}
				if (result && op == LogicGateOperator.Not)
				{
					return false;
				}
                
				conditionPassed = result;
			}

			return conditionPassed;
		}

		/// <summary>
		/// Takes over the other property's conditions and operators as well, and raises a change
		/// only when the value's hash differs.
		/// </summary>
		public override bool Set(IGameProperty other, bool force)
		{
			var otherAsBoolProperty	= other as ScriptableGameProperty;
			if (!CanSet(force))
			{
				return false;
			}

			if (!IsComparable(other))
			{
				return false;
			}

			var oldValue 		= Value;
			Value        		= other.Value;
			_conditions  		= otherAsBoolProperty._conditions;
			_operators   		= otherAsBoolProperty._operators;
			NiceName     		= otherAsBoolProperty.NiceName;

			if (oldValue.GetHashCode() != Value.GetHashCode())
			{
				RaiseValueChanged();
			}

			return true;
		}
	}
}
