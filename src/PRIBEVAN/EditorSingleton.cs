namespace PRIBEVAN
{
    /// <summary>
    /// Lazily creates one T per closed type on first access and calls Initialise on it once.
    /// </summary>
    public class EditorSingleton<T> where T : class, IEditor, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
#if !UNITY_EDITOR
                Log.Error("Utils", "Editor Singleton class was called from outside of the UnityEditor.");
#endif

                if (_instance != null)
                {
                    return _instance;
                }

                _instance = new T();
                _instance.Initialise();
                return _instance;
            }
        }
    }
}
