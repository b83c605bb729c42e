using System.Collections.Generic;
using System.Linq;
using PRIBEVAN.Storage;
using Newtonsoft.Json;
using UnityEngine;
using System.Diagnostics;

namespace PRIBEVAN
{
	/// <summary>
	/// Our name aliases file assigns an alias to a character.
	/// This needs to exist because we use class names for any character we want to reference with state.
	/// 
	/// For example, instead of having Name "RalnoTo_Fox", we can have "Fox", even though the class is called RalnoTo_Fox.
	/// </summary>
	public class NameAliases
	{
		public const string AliasFileName = "NameAliasList";

		/// <summary>
		/// Name is the class name.
		/// First is alias name. 
		/// This must be kept as a 'direct dictionary' - do not invert the dictionary. return false is relied on, on the TryGetName/TryGetAlias methods.
		/// </summary>
		private readonly BidirectionalDictionary<string, string> _namesToAliases = new BidirectionalDictionary<string, string>();

		// Singleton - dictionary instance.
		private static NameAliases _instance;

		/// <summary>
		/// Runs once, on the first call to any static member. Later AddOrUpdate changes exist only
		/// in memory; Serialize returns them as JSON.
		/// </summary>
		private NameAliases()
		{
			// Fetch from .json.
			var defaultNames = Deserialize();

			// Ease of use for other code, we can specify a dictionary.
			_namesToAliases.Clear();

			// Add all into our custom cache class.
			foreach (KeyValuePair<string, string> nameToAlias in defaultNames)
			{
				_namesToAliases.Add(nameToAlias.Key, nameToAlias.Value);
			}
		}

		// Singleton backing field and accessor.
		private static NameAliases Instance => _instance ?? (_instance = new NameAliases());
		
		public static string[] GetNames()
		{
			// Keys are class names and values are aliases, matching the name-to-alias layout of
			// the JSON object.
			return Instance._namesToAliases.Keys.ToArray();
		}

		public static string[] GetAliases()
		{
			return Instance._namesToAliases.Values.ToArray();
		}

		// Internal - don't use!
		public static Dictionary<string, string> Deserialize()
		{
			// Our settings asset should always have this file during development...
			var aliasFile = Resources.Load<TextAsset>(AliasFileName);

			// A missing file gives an empty table, so every lookup returns false instead of
			// throwing.
			if (aliasFile == null)
			{
				Log.Error("Names", "No alias file at location: " + AliasFileName);
				return new Dictionary<string, string>();
			}
			
			var returnType = JsonConvert.DeserializeObject<Dictionary<string, string>>(aliasFile.text, JsonDotNetDataSerializer.DefaultSettings);

			// A JSON null document deserializes to null; an empty table is used in its place.
			return returnType ?? new Dictionary<string, string>();
		}

		// Used for saving to memory when we update the alias list through code (such as my rosetta stone)
		// Or for getting the whole dictionary at once - no point doing it manually when we have streamlined
		// our dictionary for fast bidirectional access.
		public static string Serialize()
		{
			return JsonConvert.SerializeObject(Instance._namesToAliases.GetCopy(), Formatting.Indented, JsonDotNetDataSerializer.DefaultSettings);
		}

		// Save an alias to a name.
		// This is only useful in dev scenarios.
		[Conditional("UNITY_EDITOR")]
		public static void AddOrUpdate(string name, string alias)
		{
			Instance._namesToAliases.AddOrUpdate(name, alias);
		}

		public static bool TryGetName(string alias, out string name)
		{
			bool found = Instance._namesToAliases.TryGetBySecond(alias, out name);

			if (!found)
			{
				// On a miss, name is set to empty. TryGetAlias leaves alias as TryGetByFirst set
				// it.
				name = string.Empty;
				return false;
			}
			return true;
		}

		public static bool TryGetAlias(string name, out string alias)
		{
			bool found = Instance._namesToAliases.TryGetByFirst(name, out alias);

			if (!found)
			{
				return false;
			}
			return true;
		}
	}
}
