/*
 * Coroutine hooks run when one named scene or all scenes load, plus a scene category.
 */
using System.Collections;

namespace PRIBEVAN.Scenes
{
    public interface ISceneLoadBehaviour
    {
        IEnumerator OnSceneLoad(string sceneName);
    }

    public interface ISceneLoadAllBehaviour
    {
        IEnumerator OnSceneLoadAll();
    }

    public enum SceneType
    {
        Geographic,
        GeographicComponent,
        Empty
    }
}
