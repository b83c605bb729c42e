/*
 * Attribute carrying an optional alias string; the parameterless constructor leaves Alias null.
 */
using System;

public class TypeAliasAttribute : Attribute
{
	// Properties
	public string Alias
	{
		get;
		private set;
	}

	// Constructor(s)
	public TypeAliasAttribute() : base()
	{
	}

	public TypeAliasAttribute(string @alias) : base()
	{
		Alias = @alias;
	}
}
