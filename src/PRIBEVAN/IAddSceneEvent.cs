/*
 * Game event naming a scene, whose OnReady names are marked JsonIgnore.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	public interface IAddSceneEvent : IGameEvent
	{
		string SceneName { get; }

		[JsonIgnore]
		IEnumerable<string> OnReady { get; }
	}
}
