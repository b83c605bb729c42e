using System.Collections;

namespace PRIBEVAN.Scenes
{
    /// <summary>
    /// Abstract base that implements parent scene root registration, custom scene root derived classes should implement
    /// similar functionality.
    /// </summary>
    public abstract class SceneLoadBehaviour : ISceneLoadBehaviour
    {
        /// <summary>
        /// The private parameterless constructor forces subclasses to supply the parent scene root.
        /// </summary>
        private SceneLoadBehaviour() {}
        
        public SceneLoadBehaviour(AbstractSceneRoot parentSceneRoot)
        {
            _parentSceneRoot = parentSceneRoot;
        }
        
        protected AbstractSceneRoot _parentSceneRoot;
        public abstract IEnumerator OnSceneLoad(string scenePath);
    }
}
