/*
 * A game property condition whose Owner is kept out of JSON and is set from the EventTrigger Owner
 * setter.
 */
using PRIBEVAN.Storage;

using Newtonsoft.Json;

namespace PRIBEVAN.Events
{
	public class EventCondition : GamePropertyCondition, IEventCondition
	{
		[JsonIgnore] public string Owner { get; internal set; }
	}
}
