/*
 * A JSON-loaded trigger that holds a list of conditions, a trigger type and a chance. PreProcess,
 * Process and PostProcess pass through to every condition in list order. The first two replace a
 * missing list with an empty one; PostProcess depends on that having already happened. Setting
 * Owner copies the name into each condition.
 */
using System;
using System.Collections.Generic;

using PRIBEVAN.Storage;

using Newtonsoft.Json;

namespace PRIBEVAN.Events
{
	public class EventTrigger : IEventTrigger
	{
		[JsonIgnore]
		public IEnumerable<EventCondition> Conditions => _conditions;

		/// <summary>
		/// Newtonsoft writes lower Order values first, so JSON lists Conditions, then TriggerType,
		/// then Chance.
		/// </summary>
		[JsonProperty(PropertyName = "Conditions", Order = -10)]
		private List<EventCondition> _conditions;

		[JsonProperty( Order = -7 )]
		public EventTriggerType TriggerType { get; private set; }

		[JsonIgnore]
		private string _owner;
		[JsonIgnore]
		public string Owner
		{
			get => _owner;
			internal set
			{
				// A null or empty owner is logged and ignored, and the previous owner and the
				// conditions' owners stay as they were.
				if( String.IsNullOrEmpty( value ) )
				{
					Log.Error( "Event", "EventTrigger Owner cannot be null", null );
					return;
				}

				_owner = value;

				// Iterates the list directly, so PreProcess or Process must already have replaced
				// a null list.
				foreach( EventCondition condition in _conditions )
				{
					condition.Owner  = value;
				}
			}
		}

		[JsonProperty(Order = -3)]
		public float Chance { get; private set; }

		public void PreProcess()
		{
			if( _conditions == null )
			{
				_conditions = new List<EventCondition>();
			}
			foreach( EventCondition condition in _conditions )
			{
				condition.PreProcess();
			}
		}

		public void Process()
		{
			if( _conditions == null )
			{
				_conditions = new List<EventCondition>();
			}
			foreach( EventCondition condition in _conditions )
			{
				condition.Process();
			}
		}

		public void PostProcess()
		{
			foreach( EventCondition condition in _conditions )
			{
				condition.PostProcess();
			}
		}
	}
}
