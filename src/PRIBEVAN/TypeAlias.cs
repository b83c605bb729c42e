using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIBEVAN.Storage;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN
{
	/// <summary>
	/// This class acts like a singleton and keeps a cache of all registered class names in the game.
	/// This allows us to deserialize payloads at runtime to the correct core or hotfixed type.
	/// Only needs to be updated when staging/master is being deployed, or when we add a new core class to the game.
	/// </summary>
	public class TypeAlias
	{
		public const string TypeAliasFileName = "TypeAliasList";

		private Dictionary<string, Type> _nameToType;
		private Dictionary<Type, string> _typeToName;

		private static TypeAlias _instance;

		// Since we know we need all these types upfront, we should make these lookups in one operation
		// and add it to the cache.
		private TypeAlias()
		{
			// Alias lookup ignores case: "Foo" and "foo" are the same alias. The reverse map
			// compares Types by equality.
			_nameToType = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
			_typeToName = new Dictionary<Type, string>();

			var aliasFile = Resources.Load<TextAsset>(TypeAliasFileName);
			if (aliasFile == null)
			{
				// With no file, both maps stay empty and every TryGet returns false.
				return;
			}

			var returnType = JsonConvert.DeserializeObject<Dictionary<string, Type>>(aliasFile.text, JsonDotNetDataSerializer.DefaultSettings);
			
			_nameToType.Clear();
			_typeToName.Clear();

			foreach (var nameToTypePair in returnType)
			{
				// Dictionary.Add throws on duplicates. Two aliases differing only by case, or two
				// aliases for one Type, make construction fail.
				_nameToType.Add(nameToTypePair.Key, nameToTypePair.Value);
				_typeToName.Add(nameToTypePair.Value, nameToTypePair.Key);
			}
		}
		
		// Singleton backing field and accessor.
		private static TypeAlias Instance => _instance ?? (_instance = new TypeAlias());
		
		public static string[] GetAll()
		{
			return Instance._nameToType.Keys.ToArray();
		}

		public static string GetDictionary()
		{
			return JsonConvert.SerializeObject(Instance._nameToType, Formatting.Indented, JsonDotNetDataSerializer.DefaultSettings);
		}

		/// <summary>
		/// Conditional strips these calls outside the editor, so runtime maps only ever hold what
		/// the file lists.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public static void Add<T>(string alias)
		{
			TypeAlias.Add(alias, typeof(T));
		}

		[Conditional("UNITY_EDITOR")]
		public static void Add(string alias, Type type)
		{
			Instance._nameToType.AddOrUpdate(alias, type);
			Instance._typeToName.AddOrUpdate(type, alias);
		}

		public static bool TryGetAlias(Type type, out string alias)
		{
			if (!Instance._typeToName.ContainsKey(type))
			{
				alias = string.Empty;
				return false;
			}
		
			alias = Instance._typeToName[type];
			return true;
		}

		public static bool TryGetType(string alias, out Type type)
		{
			// alias is matched case-insensitively, following the comparer set in the constructor.
			if (!Instance._nameToType.ContainsKey(alias))
			{
				type = null;
				return false;
			}

			type = Instance._nameToType[alias];
			return true;
		}
	}
}
