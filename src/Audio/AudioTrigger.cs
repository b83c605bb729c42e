using PRIBEVAN;
using UnityEngine;
using UnityEngine.Serialization;

namespace Audio
{
    /// <summary>
    /// Component to easily add audio to an object
    /// </summary>
    public class AudioTrigger : ManagedBehaviour, IGameLoaded
    {
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name when scenes and prefabs
        /// load.
        /// </summary>
        [FormerlySerializedAs("eventName")]
        [SerializeField] private string _eventName;
        
        [Space, Header("Optional")]
        [SerializeField] public bool _playOnLoad;
        [SerializeField] public bool _playOnEnable;
        [Tooltip("Play from the specified GameObject's transform"), FormerlySerializedAs("theParentGameObject")]
        [SerializeField] public GameObject _playOnObject;
        
        /// <summary>
        /// The event name this triggers (that we expect to find in the audio engine)
        /// </summary>
        public string AudioEvent => _eventName;
        
        /// <summary>
        /// Size in MB
        /// </summary>
        public float Size => 2147483648; // delay indefinitely until we receive trigger for default ordering
        
        /// <summary>
        /// Plays only when _playOnLoad is set; if the controller is not ready yet, nothing plays.
        /// </summary>
        protected override void OnGameLoaded()
        {
            if (_playOnLoad)
                PlayAudio();
        }

        public void OnEnable()
        {
            if (_playOnEnable)
                PlayAudio();
        }

        /// <summary>
        /// The arguments are ignored; any call plays the configured event.
        /// </summary>
        public void Execute(params object[] args)
        {
            PlayAudio();
        }

        /// <summary>
        /// If audio is not ready, the call is dropped, not queued.
        /// </summary>
        private void PlayAudio()
        {
            // we may call this multiple times until we are able to play.
            if (!AudioManager.Controller.IsAudioReady())
                return;
            
            // if we have a play on object, play from that, otherwise default to our game object
            AudioManager.Controller.PlayAudioEventOnObject(_eventName, _playOnObject != null ? _playOnObject : gameObject);
        }
    }
}
