using System;
using UnityEngine;


namespace PRIBEVAN
{
    /// <summary>
    /// Abstract base for field attributes that name a rule; a concrete subclass decides how the
    /// fields below are applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public abstract class RuleAttribute : BaseAttribute
    {
        /// <summary>
        /// The rule will only apply to the type specified.
        /// </summary>
        public Type      Type;
        /// <summary>
        /// The rule will also apply to any type that derives from the specified type.
        /// </summary>
        public bool      IncludeChildClasses;
        /// <summary>
        /// If it is permitted (default) that the rule passed does not exist.
        /// </summary>
        public bool      AllowNull;
        /// <summary>
        /// Name of rule to default to if rule is not found.<br />
        /// Requires <see cref="AllowNull"/>.
        /// </summary>
        public string    Default;
        /// <summary>
        /// Name of rule to default to if rule is not found.<br />
        /// Does not require <see cref="AllowNull"/>.
        /// </summary>
        public string    Matching;

        public RuleAttribute() { }
        /// <summary>
        /// Sets only the type filter; AllowNull, Default and Matching keep their field defaults
        /// unless set by name in the attribute usage.
        /// </summary>
        public RuleAttribute(Type type, bool includeChildClasses = false)
        {
            Type                = type;
            IncludeChildClasses = includeChildClasses;
        }
    }
}
