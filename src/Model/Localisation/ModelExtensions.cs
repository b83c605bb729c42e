using System;
using System.Collections.Generic;
using PRIBEVAN;

namespace Model.Localisation
{
    public static class ModelExtensions
	{
		/// <summary>
		/// 	Finds next entry in a collections where name of collection matches object name
		/// </summary>
		public static bool HasNamed<T>( this IEnumerable<T> items, string name, StringComparison comparison = StringComparison.OrdinalIgnoreCase ) where T : INamed
		{
			foreach ( var item in items )
			{
				if(item.N.Equals(name, comparison))
				return true;
			}

			return false;
		}
        
		/// <summary>
		/// 	Finds next entry in a collections where name of collection matches object name
		/// </summary>
		public static T GetNamed<T>(
			this IEnumerable<T> items, 
			string name, StringComparison comparison = StringComparison.OrdinalIgnoreCase, 
			bool errorOnMissing = false 
		) where T : INamed
		{
			// Null items give default here, but HasNamed and ToKeysArray throw on them. With
			// duplicate names, the first match wins.
			if ( items == null )
				return default;
			
			foreach ( var item in items )
			{
				if( item.N.Equals(name, comparison) )
				{
					return item;
				}
			}

			if ( errorOnMissing )
				Log.ErrorOnce( "Utils", $"FindByName:{name}", $"No matching entry found for '{ typeof( T ) }' with name {name}" );
			return default;
		}

		/// <summary>
		/// Converts any INamed object into an array of keys used to search the lookup
		/// </summary>
		public static string[] ToKeysArray<T>(
			this IEnumerable<T> items
		) where T : INamed
		{
			var list = new List<string>();
			foreach ( var item in items )
			{
				list.Add( item.N );
			}
			
			return list.ToArray();
		}
    }
}
