namespace PRIBEVAN
{
    public abstract partial class FormerlySerializedValueAsAttribute : BaseAttribute
    {
    }
}
