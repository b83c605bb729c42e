using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN
{
	/// <summary>
	/// Declares version information for the primary save game data structure.
	/// This allows us to migrate player data on an old save slot, if we find our data model has changed.
	/// </summary>
	public class GameInfo
	{
		/// <summary>
		/// Name the GameInfo record is stored under.
		/// </summary>
		public const string Filename = "GameInfo";

		/// <summary>
		/// Version of the data model a slot was written with, compared when deciding whether to
		/// migrate.
		/// </summary>
		public int DataModelVersion;
		public int BuildVersion;
	}
}
