using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace PRIBEVAN
{
    public class FileSystemUtilities
    {
        public static readonly String[] IgnoreFolderNames = new String[] { "Ignore", "Test" };

        /// <summary>
        /// Paths already starting with "Assets" are returned unchanged. Otherwise the data path is
        /// stripped: with dataPath "/Proj/Assets", "/Proj/Assets/Art/a.png" becomes
        /// "Assets/Art/a.png".
        /// </summary>
        public static String FileToAssetPath(String filePath)
        {
            if (filePath.StartsWith("Assets"))
            {
                return filePath;
            }

            return "Assets" + filePath.Replace(Application.dataPath, "");
        }

        /// <summary>
        /// Inverse of FileToAssetPath: "Assets/Art/a.png" becomes dataPath + "/Art/a.png". Any
        /// other input is logged and returned unchanged.
        /// </summary>
        public static String AssetToFilePath(String assetPath)
        {
            if (assetPath.StartsWith("Assets/") == false)
            {
                Log.Error("Utils", "Path is not an asset path. It does not start with 'Assets/'");
                return assetPath;
            }

            return Application.dataPath + assetPath.Substring(assetPath.IndexOf("/"));
        }
        
        private static String AppendMetaExtension(String dirPath)
        {
            return dirPath + ".meta";
        }

        public static Boolean IsMetaFile(String path)
        {
            return path.EndsWith(".meta");
        }

        public static Boolean IsInIgnoredFolder(PathUtil editorPath)
        {
            return IsInIgnoredFolder(editorPath.ProjectPath);
        }

        /// <summary>
        /// Only the directory part before the last separator is tested, so a file named Test.cs in
        /// a normal folder is kept. Either slash style counts as a separator. The match is a
        /// case-insensitive substring, so a folder such as "Latest" also counts as ignored.
        /// </summary>
        public static Boolean IsInIgnoredFolder(String path)
        {
            Int32 ptA = path.LastIndexOf("/");
            Int32 ptB = path.LastIndexOf("\\");
            Int32 ptMax = (ptA > ptB) ? ptA : ptB;

            Boolean containsIgnoredFolders = false;

            foreach (String ignoreFolderName in IgnoreFolderNames)
            {
                if (path.Substring(0, ptMax).ToLowerInvariant().Contains(ignoreFolderName.ToLowerInvariant()))
                {
                    containsIgnoredFolders = true;
                    break;
                }
            }

            return containsIgnoredFolders;
        }

        /// <summary>
        /// Recursive method to get all files without a particular extension in a given directory.
        /// </summary>
        /// <param name="folderPath">Directory to search</param>
        /// <param name="notIncExtension">Extension of files to leave out</param>
        public static List<String> FindFilesInDirectoriesNotInc(String folderPath, String notIncExtension, SearchOption depth = SearchOption.AllDirectories)
        {
            List<String> fileList = new List<String>();

            if (!Directory.Exists(folderPath))
            {
                return fileList;
            }

            String[] files = Directory.GetFiles(folderPath, "*.*", depth);

            foreach (String file in files)
            {
                if (!IsInIgnoredFolder(file) && !file.ToLower().EndsWith(notIncExtension))
                {
                    fileList.Add(file.Replace("\\", "/"));
                }
            }

            return fileList;
        }

        /// <summary>
        /// Recursive method to get all files with a particular extension in a given directory.
        /// </summary>
        /// <param name="folderPath">Directory to search</param>
        public static List<String> FindFilesInDirectories(String folderPath, String extension, Boolean includeIgnoreFolders = false, SearchOption depth = SearchOption.AllDirectories)
        {
            List<String> fileList = new List<String>();

            if (!Directory.Exists(folderPath))
            {
                return fileList;
            }

            String[] files = Directory.GetFiles(folderPath, "*.*", depth);

            foreach (String file in files)
            {
                if (includeIgnoreFolders || !IsInIgnoredFolder(file))
                 {
                    if (file.ToLower().EndsWith(extension))
                     {
                        fileList.Add(file.Replace("\\", "/"));
                     }
                }
            }

            return fileList;
        }

        /// <summary>
        /// Recursive method to get the first file with a particular name and extension in a given directory.
        /// </summary>
        /// <param name="folderPath">Directory to search</param>
        /// <param name="extension">Extension name to search for</param>
        public static String FindFileInDirectories(String name, String folderPath, String extension, Boolean includeIgnoreFolders = false, SearchOption depth = SearchOption.AllDirectories)
        {
            String fileResult = String.Empty;
            String lookingForFile = name + "." + extension;

            if (!Directory.Exists(folderPath))
            {
                return null;
            }

            String[] files = Directory.GetFiles(folderPath, "*.*", depth);

            foreach (String file in files)
            {
                Int32 ptA = file.LastIndexOf("/");
                Int32 ptB = file.LastIndexOf("\\");
                Int32 ptMax = (ptA > ptB) ? ptA : ptB;

                // Same directory test as IsInIgnoredFolder, done inline.
                if (!includeIgnoreFolders)
                {
                    Boolean containsIgnoredFolders = false;
                    
                    foreach (String ignoreFolderName in IgnoreFolderNames)
                     {
                        if (file.Substring(0, ptMax).ToLowerInvariant().Contains(ignoreFolderName.ToLowerInvariant()))
                        {
                            containsIgnoredFolders = true;
                            break;
                        }
                    }

                    if (containsIgnoredFolders)
                    {
                        continue;
                    }
                }

                if (file.ToLower().EndsWith(lookingForFile))
                 {
                    fileResult = file.Replace("\\", "/");
                     break;
                }
            }

            return fileResult;
        }
        
        /// <summary>
        /// Calls to this method are removed from builds where UNITY_EDITOR is not defined.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void RemoveMacDirectoryFiles()
        {
        }
    }
}
