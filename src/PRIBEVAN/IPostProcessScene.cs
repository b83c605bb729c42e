/*
 * Two interfaces: a scene post-process hook, and a behaviour Process step.
 */
using UnityEngine;

namespace PRIBEVAN
{
	public interface IPostProcessScene
	{
		void OnPostProcessScene();
	}

	public interface IPostProcessSceneBehaviour
	{
		void Process();
	}
}
