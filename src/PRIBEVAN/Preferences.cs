/*
 * Groups string key constants, each built from a shared prefix, a slash and a key name, and split
 * into an editor set and a runtime set.
 */
namespace PRIBEVAN
{
	public class Preferences
	{
		public const string GamePrefix = "Lebensborn";
		
		public static class Editor
		{
			public const string LoadImmediately = GamePrefix + "/LoadImmediately";
			public const string ForceLoadFromCache = GamePrefix + "/ForceLoadFromCache";
		}
		
		public static class Runtime
		{
			public const string SaveManifest = GamePrefix + "/SaveManifest";
		}
	}
}
