/*
 * Scene-bound singleton base: Instance lazily finds or creates the component, and every Awake
 * overwrites the static reference, so the most recently awakened copy wins. Nothing is kept across
 * scene loads, and duplicates are not destroyed.
 */
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Core
{
    public class Singleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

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
            _instance = this as T;
        }
    }
}
