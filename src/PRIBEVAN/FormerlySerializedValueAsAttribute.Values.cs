namespace PRIBEVAN
{
    public abstract partial class FormerlySerializedValueAsAttribute
    {
        /// <summary>
        /// A value equal to one of the former values is replaced by the new value.
        /// </summary>
        public T ReplaceFormerValues<T>(T value, T newValue, params T[] formerValues)
        {
            foreach (T formerValue in formerValues)
            {
                if (Equals(value, formerValue))
                {
                    return newValue;
                }
            }
            return value;
        }
    }
}
