/*
 * Enum of sequential or parallel execution, where InSequence is the zero default.
 */
namespace PRIBEVAN
{
    public enum Execute
    {
        InSequence,
        InParallel
    }
}
