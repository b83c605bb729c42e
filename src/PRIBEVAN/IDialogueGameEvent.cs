/*
 * Observable game event naming a dialogue file and sequence, both marked Required.Always, with a
 * delay; Text is marked JsonIgnore.
 */
using Newtonsoft.Json;
using UnityEngine;

using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	public interface IDialogueGameEvent : IObserveableGameEvent<IDialogueGameEvent>
	{
		[JsonProperty(Required = Required.Always)]
		string File { get; }
		[JsonProperty(Required = Required.Always)]
		string Sequence { get; }
		int DialogueDelay { get; }

		[JsonIgnore]
		TextAsset Text { get; }
	}
}
