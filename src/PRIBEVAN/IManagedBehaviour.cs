using UnityEngine;

namespace PRIBEVAN
{
	public interface IManagedBehaviour : IUnique
	{
		/// <summary>
		/// These expose the behaviour's Unity parts so that callers need not fetch components.
		/// </summary>
		string Tag { get; }
		string TypeName { get; }

		GameObject GameObject { get; }
		Transform Transform { get; }
		RectTransform RectTransform { get; }

		/// <summary>
		/// Is comparable with any other managed behaviour's GameObject.
		/// </summary>
		bool IsComparable { get; }
	}
}
