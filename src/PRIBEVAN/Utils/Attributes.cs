/*
 * Inspector property attributes: one carries a display label, and the other describes a file or
 * folder under Application.dataPath by subfolder, extension and path type and builds full paths
 * from them.
 */
using System;
using UnityEngine;

namespace PRIBEVAN.Utils {

    /// <summary>
    /// Show the display name of an enum value.
    /// </summary>
	public class LabelAttribute : PropertyAttribute {
		public string Label;
		public LabelAttribute(string Label) {
			this.Label = Label;
		}
	}

    /// <summary>
    /// Will be shown as a browse button in editor
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class PathAttribute : PropertyAttribute
    {
        private string _subFolder;
        private string _extension = "";
        private PathType _pathType;
        public string SubFolder { get { return _subFolder; } }

        public string Extension { get { return _extension; } }

        public PathType PathType { get { return _pathType; } }

        public PathAttribute(string folder, string extension, PathType type = PathType.File)
        {
            // The extension is lower-cased and given a leading dot when missing, so "PNG" becomes
            // ".png" while "" stays empty; a null extension throws here.
            extension = extension.ToLowerInvariant();
            if (!extension.StartsWith(".") && !string.IsNullOrEmpty(extension))
            {
                _extension = "." + extension;
            }
            else
            {
                _extension = extension;
            }
            _subFolder = folder;
            _pathType = type;
        }

        public string PluginsFolder { get { return "Plugins/"; } }
        public string ResourceFolder { get { return "Resources/"; } }
        public string SceneFolder { get { return "Scenes/"; } }

        public string SubFolderFilepath { get { return Application.dataPath + "/" + SubFolder + "/"; } }

        public string GetFilepathFromName(string name, bool includeExtension = true)
        {
            // With SubFolder "Data", Extension ".json" and name "level1" this gives
            // Application.dataPath + "/Data/level1.json".
            return includeExtension ? SubFolderFilepath + name + Extension : SubFolderFilepath + name;
        }
    }
}
