/*
 * Rule attribute whose constructors forward straight to RuleAttribute, the second passing a type
 * and a child-class flag.
 */
using System;
using UnityEngine;

namespace PRIBEVAN
{

    public class GoalAttribute : RuleAttribute
    {
        public GoalAttribute() : base()
        {
        }

        public GoalAttribute(System.Type type, bool includeChildClasses = false) : base(type, includeChildClasses)
        {
        }
    }
}
