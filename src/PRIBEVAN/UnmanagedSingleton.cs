/*
 * Lazily creates a single shared instance of T on the first read of Instance. It sets Initialised
 * and then calls OnInitialise before returning it. Each closed generic type keeps its own static
 * instance. ValidateInstance checks whether one exists without creating it.
 */
namespace PRIBEVAN
{
    /// <summary>
    ///     Singletons for non-Monobehaviours
    /// </summary>
    public class UnmanagedSingleton<T> : IInitialise where T : class, ISingleton, IInitialise, new()
    {
        #region Properties

        public bool Initialised { get; set; }

        public static T Instance
        {
            get
            {
                if (_instance != null)
                    return _instance;

                _instance = new T();
                _instance.Initialised = true;
                _instance.OnInitialise();
                return _instance;
            }
        }

        #endregion //Properties
        
        #region Fields

        static T _instance;

        #endregion //Fields

        public static bool ValidateInstance()
        {
            return _instance != null;
        }

        public virtual void OnInitialise()
        {
        }
    }
    
}
