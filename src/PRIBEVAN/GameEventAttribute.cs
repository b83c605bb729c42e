/*
 * Rule attribute whose constructors forward straight to RuleAttribute, the second passing a type
 * and a child-class flag.
 */
using System;

namespace PRIBEVAN
{

    public class GameEventAttribute : RuleAttribute
    {
        public GameEventAttribute() : base()
        {
        }

        public GameEventAttribute(System.Type type, bool includeChildClasses = false) : base(type, includeChildClasses)
        {
        }
    }
}
