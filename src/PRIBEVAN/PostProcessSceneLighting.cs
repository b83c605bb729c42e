/*
 * Implements the post-process scene hook with a Process method that does nothing.
 */
using UnityEngine;

namespace PRIBEVAN
{
	public class PostProcessSceneLighting : IPostProcessSceneBehaviour
	{
		public void Process()
		{
		}
	}
}
