/*
 * Wraps a Unity Camera with a scene-unique name and a CameraType, so other code can find it by
 * name or pick it by role. OnAwake falls back to the Camera on the same GameObject when none is
 * assigned. OnRegister adds the component to Game's registry.
 */
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Custom camera class, which can be referenced by string name. Some functions like LookAtCamera can then select a <see cref="CameraType"/> if this component is assigned, which might be useful for overlay cameras etc.
    /// </summary>
    public class GameCamera : ManagedBehaviour, INamed
    {
        [SerializeField]
        private Camera _camera;

        public Camera Camera => _camera;

        [UniquelyNamed(typeof(GameCamera), false, UniquelyNamedType.Scene, SynchWithGameObject = true)]
        [SerializeField]
        private string _name;

        [SerializeField]
        protected CameraType _type;

        public CameraType Type => _type;


        public bool IsType(CameraType type)
        {
            return _type == type;
        }

        /// <summary>
        /// Each static test compares the given camera's Type; passing null throws a
        /// NullReferenceException.
        /// </summary>
        public static bool IsWorldCamera(GameCamera camera)
        {
            return camera.Type == CameraType.World;
        }

        public static bool IsUICamera(GameCamera camera)
        {
            return camera.Type == CameraType.UI;
        }
        public static bool IsDialogueCamera(GameCamera camera)
        {
            return camera.Type == CameraType.UI;
        }

        public static bool IsParticlesCamera(GameCamera camera)
        {
            return camera.Type == CameraType.Particles;
        }

        public static bool IsImagesEffectsCamera(GameCamera camera)
        {
            return camera.Type == CameraType.ImageEffects;
        }

        /// <summary>
        /// A null or empty value is refused with a logged error, and the stored name is left
        /// unchanged.
        /// </summary>
        public virtual string Name
        {
            get => _name;
            set
            {
                if (!string.IsNullOrEmpty(value) && value != _name)
                {
                    _name = value;
                }
                else
                {
                    Log.Error("Trigger", $"GameCamera's name of type '{this.GetType()}' can not be named to null. Otherwise 'Find By Name' will not work", null);
                }
            }
        }

        protected override void OnAwake()
        {
            base.OnAwake();

            // An inspector assignment wins; only an unassigned reference is filled from this
            // GameObject's Camera, and it stays null if there is none.
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
            }
        }

        /// <summary>
        /// Does nothing, and does not call base.OnReset.
        /// </summary>
        protected override void OnReset()
        {
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            Game.Register(this);
        }
    }
}
