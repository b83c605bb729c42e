/*
 * Enum of six dispatch scopes, from Self outward to Broadcast, where Self is zero.
 */
using Model;

using PRIBEVAN.Storage;

namespace PRIBEVAN.Events
{
	public enum DispatchMode
	{
		Self,
		SelfAndChildren,
		Parent,
		ParentAndChildren,
		Root,
		Broadcast
	}
}
