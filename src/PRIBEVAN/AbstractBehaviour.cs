/*
 * Base MonoBehaviour whose lifecycle methods and game callbacks for load, copy, select, pause and
 * resume are all empty virtual hooks, so a subclass overrides only the ones it needs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace PRIBEVAN
{
    public abstract class AbstractBehaviour : MonoBehaviour, IGameLoaded, IEventSystemHandler, IPauseable, ICopied, ISelected
    {
        protected virtual void Start()
        {
        }

        protected virtual void OnStartInternal()
        {
        }

        protected virtual void Awake()
        {
        }

        public virtual void GameLoaded()
        {
        }

        public virtual void Copied()
        {
        }

        public virtual void Selected()
        {
        }

        public virtual void Paused()
        {
        }

        public virtual void Resumed()
        {
        }
    }
}
