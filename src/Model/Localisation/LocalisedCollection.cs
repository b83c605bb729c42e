/*
 * Plain data holders for localised text: a list of texts and a two-string pair.
 */
using System.Collections.Generic;

namespace Model.Localisation
{
	public class LocalisedCollection
	{
		public LocalisedCollection()
		{
		}
		public List<LocalisedText> Texts { get; set; }
	}

	public class StringKeyPair
	{
		public StringKeyPair()
		{
		}
		public string N { get; set; }
		public string V { get; set; }
	}
}
