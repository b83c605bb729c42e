/*
 * Generic base that makes a component a single instance surviving scene loads. Instance returns
 * the cached component; failing that it finds one in the scene, and failing that it creates a new
 * GameObject holding one. Awake claims the slot for the first copy and detaches it to the scene
 * root, because DontDestroyOnLoad needs a root object. Any later copy destroys its own GameObject.
 */
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Core
{
    public class PersistentSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        protected bool _enabled;

        public static bool IsNull
        {
            get { return _instance == null; }
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        GameObject obj = new GameObject();
                        _instance = obj.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (_instance == null)
            {
                _instance = this as T;
                _instance.transform.parent = null;
                DontDestroyOnLoad(gameObject);
                _enabled = true;
            }
            else
            {
                if (this != _instance)
                {
                    Destroy(this.gameObject);
                }
            }
        }
    }
}
