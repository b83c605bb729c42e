using System;
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
    /// <summary>
    /// <para>Responsible for setup of an audio functions.</para>
    ///
    /// <para>After this must only be accessed from gameObjects or scripts that do not execute on startup.
    /// For Unity v5.5 it is recommended to be initialised in the Loading sequence awake.
    /// For previous Unity versions it is recommended to be initialised using a routine from a
    /// persistent game object component. There should only be one item initialised as this
    /// class expects a single instance.</para>
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private static bool _applicationIsQuitting = false;
        private static object _lock = new object();
        
        /// <summary>
        /// Singleton instance of the 
        /// </summary>
        public static AudioManager Instance
        {
            get
            {
                // The lock serialises find-or-create, so two callers cannot each create a manager.
                lock ( _lock )
                {
                    // After ApplicationQuit this always returns null, so no new manager is created
                    // during teardown.
                    if ( _applicationIsQuitting )
                    {
                        Debug.LogWarning( "[Singleton] Instance ("
                                         + typeof( AudioManager ) +
                                         ") was already destroyed on application quit," +
                                         " returning null." );
                        return null;
                    }

                    if (_instance != null )
                        return _instance;
                    
                    // An instance already in the scene is reused before a new one is made.
                    _instance = FindObjectOfType( typeof(AudioManager) ) as AudioManager;

                    if (_instance != null)
                        return _instance;
                    
                    // DontSave keeps the object out of saved scenes, and DontDestroyOnLoad keeps
                    // it across scene loads.
                    var gameObject = new GameObject { name = typeof(AudioManager).ToString() };
                    var instance = gameObject.AddComponent<AudioManager>();
                    instance.gameObject.hideFlags = HideFlags.DontSave;
                        
                    DontDestroyOnLoad( gameObject );
                    _instance = instance;
                    return instance;
                }
            }
        }
        
        private static List<Type> _audioControllers; // for now we're expecting only 1
        private static AudioManager _instance;
        private static IAudioController _controller;

        /// <summary>
        /// Not locked, unlike Instance. The type list is cached after the first scan, and the first
        /// listed type is created with its parameterless constructor and then cached.
        /// </summary>
        public static IAudioController Controller
        {
            get
            {
                if ( _controller != null )
                    return _controller;
                
                if ( _audioControllers == null )
                {
                    // Which type comes first follows assembly and type enumeration order.
                    _audioControllers = typeof( IAudioController ).GetAllDerivedClasses();
                    if ( _audioControllers.Count == 0 )
                    {
                        Debug.LogError("No audio controllers could be found in the project");
                        return null;
                    }
                }
                _controller = (IAudioController) Activator.CreateInstance( _audioControllers[ 0 ] );
                return _controller;
            }
        }
        
        /// <summary>
        /// Logs and returns null when there is no controller or it is not a T.
        /// </summary>
        public static T GetController<T>() where T : class, IAudioController
        {
            var castedController = Controller as T;
            if ( castedController == null )
            {
                Debug.LogError( "Audio controller was not " + typeof( T ) + " it was " + Controller?.GetType().Name);
            }

            return castedController;
        }

        private void Start()
        {
            Debug.Log( "Audio is controller is: " + Controller );
        }

        /// <summary>
        /// Subscribers to pause or resume unity events should shutdown
        /// the individual audio controller music object.
        /// 
        /// Activate should happen on unpause
        /// Deactivate should happen when pausing
        /// </summary>
        public void Shutdown()
        {
            // Shutdown and Destroy call each other. Destroy clears _instance before calling
            // Shutdown, so the inner Destroy returns at its instance check and the recursion
            // stops. Shutdown on a manager that is not the instance still shuts down the shared
            // controller.
            if ( _controller != null )
                _controller.ShutdownAudio();
            Destroy();
        }

        public virtual void Destroy()
        {
            if ( _instance != this )
                return;
            _instance = null;
            Shutdown();

            _controller = null;
        }

        /// <summary>
        /// Use this function to resume our audio event
        /// </summary>
        public void OnResumed()
        {
            if ( _controller != null ) _controller.OnResumed();
        }
        
        /// <summary>
        /// Use this function to pause our audio event 
        /// </summary>
        public void OnPaused()
        {
            if ( _controller != null ) _controller.OnPaused();
        }
        
        // to protect from applicationquit unhandled exception.
        public virtual void ApplicationQuit()
        {
            // Only the current instance runs this. Shutdown, through Destroy, already clears
            // _instance and _controller. The quit flag then stops Instance from creating a new
            // manager.
            if ( _instance != this )
                return;
            Shutdown();
            
            _applicationIsQuitting = true;
            _instance = null;
            _controller = null;
        }
    }
}
