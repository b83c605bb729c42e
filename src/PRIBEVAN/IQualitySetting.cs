/*
 * Storage model holding language and quality strings, with its DataModel attribute set to
 * DontSave.
 */
using Model;
using Newtonsoft.Json;
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	[DataModel(DataModelMode.DontSave)]
	public interface IQualitySetting: IStorage
	{
		[JsonProperty]
		string Language { get; }
		[JsonProperty]
		string Quality { get; }
	}
}
