/*
 * Ways a scene path can be expressed, from full path to name.
 */
using UnityEngine;

namespace PRIBEVAN.Utils
{
    public enum ScenePathType
    {
        Full,
        AssetPath,
        BeneathScenePath,
        NameOnly
    }
}
