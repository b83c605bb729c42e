/*
 * Sample message enum with three values: Run, Jump and Squat.
 */
namespace PRIBEVAN
{
    public enum ExampleSimpleMessage
    {
        Run,
        Jump,
        Squat,
    }
}
