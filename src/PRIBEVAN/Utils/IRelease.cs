/*
 * Contract for objects that expose one parameterless Release method.
 */
using Object = UnityEngine.Object;

namespace PRIBEVAN.Utils
{
    public interface IRelease
    {
        void Release();
    }
}
