/*
 * A custom message that calls TestFloat on ITestFloatMessageLargeArgs handlers with the three
 * float arguments from its event data.
 */
namespace PRIBEVAN
{
    public class TestFloatMessageLargeArgs : AbstractCustomMessage<ITestFloatMessageLargeArgs, float, float, float> {

        protected override void ExecuteInterfaceMethod(ITestFloatMessageLargeArgs handler, MessageData<float, float, float> eventData)
        {
            handler.TestFloat(eventData.Arg1, eventData.Arg2, eventData.Arg3);
        }
    }
}
