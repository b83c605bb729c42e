/*
 * Pairs an event name with a delay value in a plain struct.
 */
using PRIBEVAN.Storage;

namespace PRIBEVAN
{
	public struct DelayedEvent : INamed
	{
		public float Delay;
		public string Name { get; set; }
	}
}
