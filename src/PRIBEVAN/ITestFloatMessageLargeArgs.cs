/*
 * Custom message with three float arguments, handled by TestFloat.
 */
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
	public interface ITestFloatMessageLargeArgs : ICustomMessage<float, float, float>
	{
		void TestFloat(float testFloatArg1, float testFloatArg2, float testFloatArg3);
	}
}
