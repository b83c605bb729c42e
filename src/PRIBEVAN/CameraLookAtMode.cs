/*
 * Two ways to orient toward a camera, where LookAtCamera is the zero default.
 */
namespace PRIBEVAN
{
    public enum CameraLookAtMode
    {
        LookAtCamera,
        AlignToCameraRotation,
    }
}
