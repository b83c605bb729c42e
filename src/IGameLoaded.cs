/*
 * Game-loaded handler; IEventSystemHandler lets Unity's ExecuteEvents deliver it.
 */
using UnityEngine.EventSystems;

public interface IGameLoaded : IEventSystemHandler
{
    void GameLoaded();
}
