/*
 * Two-valued switch, passed to the DataModel attribute, for saving or not.
 */
namespace Model
{
    public enum DataModelMode
    {
        DontSave,
        Save
    }
}
