using Model;
using Newtonsoft.Json;
using UnityEngine;

namespace PRIBEVAN.Storage
{
#if UNITY_EDITOR
    [UnityEditor.CustomEditor(typeof(AbstractScriptableStorageObject<>), true)]
    public partial class ScriptableStorageObjectEditor : UnityEditor.Editor
    {

    }
#endif
}
