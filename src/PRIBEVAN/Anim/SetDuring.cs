/*
 * Three-value enum None, OnEnter, OnExit, where None is the zero default.
 */
using Newtonsoft.Json;

using PRIBEVAN.Storage;

namespace PRIBEVAN.Anim
{
	public enum SetDuring
	{
		None,
		OnEnter,
		OnExit,
	}
}
