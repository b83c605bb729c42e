using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using PRIBEVAN;
using IOPath = System.IO.Path;

namespace PRIBEVAN.Utils
{
    /// <summary>
    /// Allows user to select a specific scene in the inspector only; can be used with any serializable field in Editor code.
    /// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class SceneAttribute : PropertyAttribute
	{
		public bool IncludeTestScenes = false; //Include scenes in the scenePath1/Test*
		public string Filter = null; //A filter on the scene path, which words and symbols are allowed in the path 

		const string SCENE_EXTENSION = ".unity";
		static string ASSETS_FOLDER { get { return "Assets/"; } }
        static string SCENE_FOLDER { get { return "Scenes/"; } }

        /// <summary>
        /// The 'absolute' path to the scenes folder on disk;
        /// Example return string:
        /// "D:/Unity/TestProject/Scenes"
        /// </summary>
        public static string SceneFolderFilepath
        {
            // The platform directory separator is used here, not the '/' used elsewhere in this
            // class.
            get { return Application.dataPath + IOPath.DirectorySeparatorChar + "Scenes"; }
        }

        /// <summary>
        /// Gets the absolute path to a specific scene file
        /// Can omit the SCENE_EXTENSION
        /// Example input string:
        /// my_cool_scene or my_cool_scene.unity
        /// Example output:
        /// D:/Unity_Projects/TestProject/Scenes/my_cool_scene.unity
        /// </summary>
        /// <param name="sceneName"></param>
        /// <returns></returns>
        public static string GetSceneFilepath(string sceneName, bool includeExtension = true)
        {
            // When includeExtension is true, sceneName must not already end in ".unity", because
            // the extension is always appended: "a.unity" would become "a.unity.unity".
            return includeExtension ?
                SceneFolderFilepath + IOPath.DirectorySeparatorChar + sceneName + SCENE_EXTENSION :
                SceneFolderFilepath + IOPath.DirectorySeparatorChar + sceneName;
        }

        /// <summary>
        /// Converts a vaild scene name into a valid asset path for unithy with the extension
        /// </summary>
        /// <param name="sceneName"></param>
        /// <returns></returns>
        public static string GetAssetPathWithExtension(string sceneName)
        {
            return ConvertScenePath(sceneName);
        }

        /// <summary>
        /// Converts a valid scene name into a valid asset path for unity without the extension
        /// </summary>
        /// <param name="sceneName"></param>
        /// <returns></returns>
        public static string GetAssetPathWithoutExtension(string sceneName)
        {
            return ConvertScenePath(sceneName, true, false);
        }

        /// <summary>
        /// Converts a vaild scene name into a valid path rooted in the sceneFolder with the extension
        /// </summary>
        /// <param name="sceneName"></param>
        /// <returns></returns>
        public static string GetRelativePathWithExtension(string sceneName)
        {
            return ConvertScenePath(sceneName, false, true);
        }

        /// <summary>
        /// Converts a valid scenename into a valid path rooted in the sceneFolder without the extension
        /// </summary>
        /// <param name="sceneName"></param>
        /// <returns></returns>
        public static string GetRelativePathWithoutExtension(string sceneName)
        {
            return ConvertScenePath(sceneName, false, false);
        }

        /// <summary>
        /// This will strip away the SCENES_FOLDER and the Extension
        /// </summary>
        /// <param name="scenePath"></param>
        /// <returns></returns>
        public static string ConvertToName(string scenePath)
        {
            // For example, "Assets/Scenes/Town/Inn.unity" becomes "Town/Inn".
            return ConvertScenePath(scenePath, false, false, false);
        }

        /// <summary>
        /// This will only retain the name
        /// </summary>
        /// <param name="scenePath"></param>
        /// <returns></returns>
        public static string ConvertToRawName(string scenePath)
        {
            // first remove the extension
            scenePath = scenePath.Replace(SCENE_EXTENSION, "");

            // Replace strips every ".unity" in the path, not only the suffix. For example,
            // "Scenes/Town/Inn.unity" gives "Inn". A path that ends in a separator fails each
            // check and is returned whole.
            int index = scenePath.LastIndexOf(IOPath.DirectorySeparatorChar);
            if (index != -1 && index + 1 < scenePath.Length)
            {
                return scenePath.Substring(index + 1);
            }
            index = scenePath.LastIndexOf(IOPath.AltDirectorySeparatorChar);
            if (index != -1 && index + 1 < scenePath.Length)
            {
                return scenePath.Substring(index + 1);
            }
            index = scenePath.LastIndexOf("/", StringComparison.Ordinal);

            if (index != -1 && index + 1 < scenePath.Length)
            {
                return scenePath.Substring(index + 1);
            }
            return scenePath;
        }

        /// <summary>
        /// The steps run in a fixed order: Scenes folder, then extension, then Assets prefix. For
        /// example, ("Town/Inn") becomes "Scenes/Town/Inn", then "Scenes/Town/Inn.unity", then
        /// "Assets/Scenes/Town/Inn.unity".
        /// </summary>
        private static string ConvertScenePath(string scenePath, bool assetPathPrefix = true, bool extensionSuffix = true, bool containsSceneFolder = true)
        {
            if (containsSceneFolder)
            {
                // we want the relative path with Scenes as start
                if (!scenePath.StartsWith(SCENE_FOLDER) && !scenePath.StartsWith(ASSETS_FOLDER + SCENE_FOLDER))
                    scenePath = SCENE_FOLDER + scenePath;
            }
            else
            {   //we don't want the relative path starting with Scenes[...], it is for build, resources etc path
                if (scenePath.StartsWith(SCENE_FOLDER))
                {
                    // Replace removes every "Scenes/" in the path, not only the leading one:
                    // "Scenes/A/Scenes/B" becomes "A/B".
                    scenePath = scenePath.Replace(SCENE_FOLDER, "");
                }
                else if (scenePath.StartsWith(ASSETS_FOLDER + SCENE_FOLDER))
                {
                    scenePath = scenePath.Replace(ASSETS_FOLDER + SCENE_FOLDER, "");
                }
            }

            if (extensionSuffix)
            {
                if (!scenePath.EndsWith(SCENE_EXTENSION))
                    scenePath = scenePath + SCENE_EXTENSION;
            }
            else
            {
                if (scenePath.EndsWith(SCENE_EXTENSION))
                    scenePath = scenePath.Replace(SCENE_EXTENSION, "");
            }


            if (assetPathPrefix)
            {
                if (!scenePath.StartsWith(ASSETS_FOLDER))
                    scenePath = ASSETS_FOLDER + scenePath;
                return scenePath;
            }
            // Every "Assets/" in the path is removed. For example, "Assets/Scenes/Inn" becomes
            // "Scenes/Inn".
            return scenePath.Replace(ASSETS_FOLDER, "");
        }

        public static string[] GetAll(ScenePathType pathType = ScenePathType.Full, string filter = null, bool includeTestScenes = false)
        {
            // Any failure is logged and produces an empty array, never an exception.
            try
            {
                var scenes = FileSystemUtilities.FindFilesInDirectories(SceneFolderFilepath, SCENE_EXTENSION, includeTestScenes, SearchOption.AllDirectories);

                switch (pathType)
                {
                    case ScenePathType.AssetPath:
                        for (int i = 0; i < scenes.Count; i++)
                        {
                            // Keeping the last 6 characters of dataPath keeps "Assets", so
                            // "<project>/Assets/Scenes/Inn.unity" becomes "Assets/Scenes/Inn".
                            scenes[i] = scenes[i].Remove(0, Application.dataPath.Length - 6).Replace(SCENE_EXTENSION, "");
                        }
                        break;
                    case ScenePathType.BeneathScenePath:
                        for (int i = 0; i < scenes.Count; i++)
                        {
                            // The +1 drops the separator after the Scenes folder, so
                            // ".../Scenes/Town/Inn.unity" becomes "Town/Inn".
                            scenes[i] = scenes[i].Remove(0, SceneFolderFilepath.Length + 1).Replace(SCENE_EXTENSION, "");
                        }
                        break;
                    case ScenePathType.NameOnly:
                        for (int i = 0; i < scenes.Count; i++)
                        {
                            // Only the platform separator is searched. If it is not found, -1 + 1
                            // = 0 and the whole string is kept.
                            scenes[i] = scenes[i].Substring(scenes[i].LastIndexOf(IOPath.DirectorySeparatorChar) + 1).Replace(SCENE_EXTENSION, "");
                        }
                        break;
                }
                if (string.IsNullOrEmpty(filter))
                {
                    return scenes.ToArray();
                }
                else
                {
                    List<string> acceptedScenesList = new List<string>();
                    for (int i = 0; i < scenes.Count; i++)
                    {
                        // The filter is a case-sensitive substring match, tested against the path
                        // after the pathType conversion.
                        if (scenes[i].Contains(filter))
                        {
                            acceptedScenesList.Add(scenes[i]);
                        }
                    }
                    return acceptedScenesList.ToArray();
                }
            }
            catch (Exception e)
            {
                Log.Error("Build", "Failed to add scenes to build: " + e.Message + "\n\n" + e.StackTrace, null);
            }
            return new string[0];
        }
    }
}
