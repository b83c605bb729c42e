/*
 * Event-system handler receiving a scene-loaded message with the scene's name.
 */
using UnityEngine.EventSystems;

public interface ISceneLoaded : IEventSystemHandler
{
    void SceneLoaded(string sceneName);
}
