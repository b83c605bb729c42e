/*
 * Runs in edit mode so that, on Awake, it deactivates a game object or disables a behaviour while
 * the editor is not playing, and switches the same target back on in play mode. _mode chooses
 * which kind of target is used, and any other mode does nothing.
 */
using UnityEngine;

namespace PRIBEVAN.Utils
{
    /// <summary>
    /// Add this to any gameobject you want disabled in the Unity editor
    /// </summary>

    [ExecuteInEditMode]
    public class DisableInEditor : MonoBehaviour
    {
        [SerializeField] private Disable _mode;

        [Tooltip("Optional disable another gameObjecct")]
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_gameObject")]
        private GameObject _otherGameObject;

        [Tooltip("Optional disable another behaviour")]
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_behaviour")]
        private Behaviour _otherBehaviour;

        private void Awake()
        {
            if (_mode == Disable.GameObject)
            {
                DisableGameObject();
            }
            else if (_mode == Disable.Behaviour)
            {
                DisableBehaviour();
            }
        }

        /// <summary>
        /// Reset points both targets at this component and its own object, the same defaults that
        /// are used when a target is left null.
        /// </summary>
        private void Reset()
        {
            _otherBehaviour = this;
            _otherGameObject = gameObject;
        }

        private void DisableGameObject()
        {
            if (_otherGameObject == null) _otherGameObject = gameObject;

            // In play mode the target is switched on, undoing the edit-time deactivation.
            if (Application.isPlaying)
            {
                _otherGameObject.SetActive(true);
            }
            else
            {
                _otherGameObject.SetActive(false);
            }

        }

        private void DisableBehaviour()
        {
            if (_otherBehaviour == null) _otherBehaviour = this;

            if (Application.isPlaying)
            {
                _otherBehaviour.enabled = true;
            }
            else
            {
                _otherBehaviour.enabled = false;
            }

        }
    }
}
