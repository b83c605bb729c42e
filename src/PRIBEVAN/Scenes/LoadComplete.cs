using UnityEngine.Events;

namespace PRIBEVAN.Scenes
{
    /// <summary>
    /// Event raised with the scene name once a scene has completed loading.
    /// </summary>
    public class LoadComplete : UnityEvent<string> {}

}
