/*
 * Holds editor snapping settings and is loaded through the base class's cached Resources lookup,
 * which uses the unqualified type name when no path is given. Both Initialise overloads only set
 * the Initialised flag, and any arguments are ignored.
 */
using System;
using UnityEngine;

namespace PRIBEVAN
{
    public class ProjectSettings : EditableScriptableObject<ProjectSettings>, IInitialiseWithArgs, IInitialise, IValid
    {
        [Serializable]
        public class SnapSetting
        {
            public Vector3 Position;
            public Single Size;
            public Single Degrees;
        }

        public const Single SnapCtrlModifier = 5f;

        public Boolean BakeContinuously;
        public Boolean SnapToGrid;
        public SnapSetting GridSettings;
        public SnapSetting SnapSettings;


        /// <summary>
        /// Determines if this object has been initialised.
        /// </summary>
        public Boolean Initialised
        {
            get;
            set;
        }

        /// <summary>
        /// Initialise this class.
        /// </summary>
        public void Initialise()
        {
            Initialised = true;
        }

        /// <summary>
        /// Called with passed arguments upon Initialisation.
        /// </summary>
        /// <param name="args">Optional arguments specified upon Initialisation.</param>
        public void Initialise(params object[] args)
        {
            Initialise();
        }

        public Boolean IsValid()
        {
            return IsValid(GridSettings) && IsValid(SnapSettings);
        }

        public Boolean IsValid(SnapSetting snapSettings)
        {
            // A setting is valid only if its position is not zero and both size and degrees are
            // non-zero; for example, Degrees of 0 makes the whole settings object invalid. Both
            // settings must be non-null.
            return snapSettings.Position != Vector3.zero &&
                   snapSettings.Size != 0f &&
                   snapSettings.Degrees != 0f;
        }
    }
}
