namespace PRIBEVAN.Loggers
{
	/// <summary>
	/// Log categories of the event and messaging code.
	/// </summary>
	public static class Logs
	{
		public const string EVENT = "EVENT";
		public const string EVENTS = "EVENTS";
		public const string MESSENGER = "MESSENGER";
	}
}
