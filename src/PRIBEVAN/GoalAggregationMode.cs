/*
 * Enum of three goal aggregation modes: Append, Override and Replace, where Append is zero.
 */
namespace PRIBEVAN
{
    public enum GoalAggregationMode
    {
        Append,
        Override,
        Replace,
    }
}
