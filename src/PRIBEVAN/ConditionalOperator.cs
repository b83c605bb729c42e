/*
 * Comparison operator enum, where None at zero comes before the six comparisons.
 */
namespace PRIBEVAN
{
    public enum ConditionalOperator
    {
        None,
        Equal,
        Unequal,
        LessThan,
        LessThanOrEqual,
        MoreThan,
        MoreThanOrEqual,
    }
}
