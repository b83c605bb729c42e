/*
 * Persistent singleton that exposes a serialized region flag and the OS language from
 * Application.systemLanguage; the region out-parameter is always set to an empty string.
 */
using UnityEngine;
using _jalbeRen.TACoreUtils.Core;


namespace _jalbeRen.TACoreUtils.ConsoleManagers
{
    // Desktop Platform Manager
    public class PlatformManager : PersistentSingleton<PlatformManager>
    {
        public bool isAsian;

        public bool IsAsiaBuild()
        {
            return isAsian;
        }

        public SystemLanguage GetSystemLanguage(out string region)
        {
            SystemLanguage systemLanguage = Application.systemLanguage;

            region = "";

            return systemLanguage;
        }
    }
}
