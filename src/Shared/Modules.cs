using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using PRIBEVAN;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Shared
{
    /// <summary>
    /// Global holder class for Module Roots
    /// </summary>
    public class Modules
    {
        /// <summary>
        /// Module roots are looked up under this folder name.
        /// </summary>
        public const string RootFolder = "Modules";
    }

    /// <summary>
    /// Abstract representation of a Module
    /// </summary>
    public abstract class Module
    {
        /// <summary>
        /// Protected access has to be explicitly defined to prevent creation of
        /// non-recognisable modules from slipping into the codebase
        /// </summary>
        protected Module()
        {

        }
    }
}
