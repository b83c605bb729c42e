/*
 * Enum of trigger kinds, Conditional or RandomChance, where Conditional is zero.
 */
using Model;

using PRIBEVAN.Storage;

namespace PRIBEVAN.Events
{
	public enum EventTriggerType
	{
		Conditional,
		RandomChance,
	}
}
