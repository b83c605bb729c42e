using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIBEVAN
{
	/// <summary>
	/// Initialisable rule store that loads all rules, lists loaded types and names, and reads
	/// cached rules by type.
	/// </summary>
	public interface IRuleManager : IInitialise
	{
		IEnumerable LoadRulesFromCache(Type type);

		IEnumerable<Type> GetLoadedTypes();

		bool HasLoadedRules { get; }

		string[] GetLoadedNames(Type type);

		bool LoadAllRules();
	}
}
