/*
 * String symbols for the six comparison operators, one for each ConditionalOperator member except
 * None.
 */
namespace PRIBEVAN
{
    public static class Conditional
    {
        public const string Equal = "==";
        public const string Unequal = "!=";
        public const string LessThan = "<";
        public const string LessThanOrEqual = "<=";
        public const string MoreThan = ">";
        public const string MoreThanOrEqual = ">=";
    }
}
