/*
 * Marks properties with an optional value Type. GlobalPropertyAttribute and
 * InternalPropertyAttribute only forward their constructors, so they differ from each other by
 * class alone.
 */
using System;
using PRIBEVAN;

namespace PRIBEVAN
{
    public abstract class GamePropertyAttribute : RuleAttribute
    {
        public GamePropertyAttribute() : base() { }

        public GamePropertyAttribute(Type type) : base()
        {
            this.Type = type;
        }

        /// <summary>
        /// Null when the parameterless constructor is used. It can be set only through the
        /// constructor.
        /// </summary>
        public virtual Type Type { get; private set; }
    }

    public class GlobalPropertyAttribute : GamePropertyAttribute
    {
        public GlobalPropertyAttribute() : base() { }

        public GlobalPropertyAttribute(Type type) : base(type) { }
    }

    public class InternalPropertyAttribute : GamePropertyAttribute
    {
        public InternalPropertyAttribute() : base() { }

        public InternalPropertyAttribute(Type type) : base(type) { }
    }
}
