/*
 * Shares its name with UnityEngine.CameraType, so files using both namespaces must qualify it.
 */
namespace PRIBEVAN
{
    public enum CameraType
    {
        World,
        UI,
        Dialogue,
        Particles,
        ImageEffects,
    }
}
