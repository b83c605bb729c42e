// Stand-in for UnityEngine.EventSystems.UIBehaviour (base of uGUI components; the Unity engine is
// not available here): a MonoBehaviour with the overridable messages Unity's UI classes share.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
