/*
 * Passes JSON text to JSONNode.Parse and returns the resulting node.
 */
using System.Runtime.CompilerServices;

namespace SimpleJSON
{
	// ReSharper disable once InconsistentNaming
	public static class JSON{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}
}
