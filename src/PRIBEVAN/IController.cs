/*
 * Interface exposing an owner GameObject and a MonoBehaviour.
 */
using UnityEngine;

namespace PRIBEVAN
{
	public interface IController
	{
		GameObject Owner { get; }
		MonoBehaviour Behaviour { get; }
	}
}
