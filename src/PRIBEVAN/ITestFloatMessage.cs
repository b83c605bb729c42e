/*
 * Custom message with one float argument, handled by TestFloat.
 */
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface ITestFloatMessage : ICustomMessage<float>
	{
		void TestFloat(float testFloatArg1);
	}
}
