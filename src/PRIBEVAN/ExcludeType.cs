/*
 * Flag enum where Protocol combines the Interface and Abstract bits: 1 | 4 = 5.
 */
namespace PRIBEVAN
{
    [System.Flags]
    public enum ExcludeType
    {
        None = 0,
        Interface = 1 << 0,
        Generic = 1 << 1,
        Abstract = 1 << 2,
        Protocol = Interface | Abstract,
    }
}
