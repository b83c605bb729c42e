/*
 * Singleton base constrained to its own subclass, which resolves the instance on first access
 * rather than in Awake. When no live instance is cached, the getter searches the scene, and
 * exactly one match is cached and returned. Several matches log an error and are all destroyed.
 * Then, as with no match, a new GameObject named after the type is created and kept across scene
 * loads.
 */
using UnityEngine;

namespace _jalbeRen.TACoreUtils.Core
{
    public class SingletonAsComponent<T> : MonoBehaviour where T : SingletonAsComponent<T>
    {
        private static T instance;

        public static T Instance
        {
            get { return (T)SingletonAsComponent<T>.SingletonInstance; }
            set { SingletonAsComponent<T>.SingletonInstance = (SingletonAsComponent<T>)value; }
        }        

        protected static SingletonAsComponent<T> SingletonInstance
        {
            get
            {
                // Uses UnityEngine.Object's implicit bool, so a destroyed instance also counts as
                // missing and triggers a fresh lookup.
                if (!SingletonAsComponent<T>.instance)
                {
                    T[] objectPoolArray = FindObjectsOfType(typeof(T)) as T[];
                    if (objectPoolArray != null)
                    {
                        if (objectPoolArray.Length == 1)
                        {
                            SingletonAsComponent<T>.instance = objectPoolArray[0];
                            return (SingletonAsComponent<T>)SingletonAsComponent<T>.instance;
                        }
                        else if (objectPoolArray.Length > 1)
                        {
                            Debug.LogError("Already one singleton of " + typeof(T).Name + " in this scene. Only 1 singleton at the time :)");
                            for (int i = 0; i < objectPoolArray.Length; i++)
                            {
                                Destroy(objectPoolArray[i].gameObject);
                            }
                        }
                    }
                    SingletonAsComponent<T>.instance = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
                    DontDestroyOnLoad(SingletonAsComponent<T>.instance.gameObject);
                }

                return (SingletonAsComponent<T>)SingletonAsComponent<T>.instance;
            }
            set
            {
                SingletonAsComponent<T>.instance = value as T;
            }
        }
    }
}
