/*
 * Orders named items by N using culture-sensitive String.Compare; null names sort first.
 */
using System;
using System.Collections.Generic;

namespace Model.Localisation
{
	public class SortLocalisationByName<TNamed> : IComparer<TNamed> where TNamed : class, INamed
	{
		public int Compare( TNamed namedItem, TNamed otherNamedItem )
		{
			return String.Compare( namedItem.N, otherNamedItem.N );
		}
	}
}
