using System;
using System.Collections.Generic;

namespace Model.Localisation
{
	public class LocalisedText : INamed
	{
		public string N { get; set; }
		public string V { get; set; }
		public List<StringKeyPair> Vs { get; set; }

		/// <summary>
		/// Null and empty Vs both count as having no variants.
		/// </summary>
		public bool HasRuntimeVariants()
		{
			return Vs != null && Vs.Count != 0;
		}
		
		/// <summary>
		/// Fix weird characters
		/// </summary>
		public void Process()
		{
			if( string.IsNullOrEmpty(N) )
				throw new Exception("Name was empty");
			
			// Replace the weird character come on excel... 
			if( !string.IsNullOrEmpty(V) )
				V = V.Replace( "’", "'" );

			if( Vs == null )
				return;

			foreach( var variant in Vs )
			{
				if(string.IsNullOrEmpty(variant.N))
					throw new Exception("Variant Name was empty: " + N);
			
				// Replace the weird character come on excel... 
				if( !string.IsNullOrEmpty(variant.V) )
					variant.V = variant.V.Replace( "’", "'" );
			}
		}
	}
}
