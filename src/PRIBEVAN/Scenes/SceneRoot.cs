namespace PRIBEVAN.Scenes
{
    /// <summary>
    /// The scene root a scene holds: loads the scene's dependencies through the SceneService and
    /// raises LoadComplete, as AbstractSceneRoot does.
    /// </summary>
    public class SceneRoot : AbstractSceneRoot
    {
    }
}
