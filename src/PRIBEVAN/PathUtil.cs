using System.Text;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// Class for managing paths that make it easy to convert between different path types (eg asset path, resource path, etc)
    /// </summary>
    public class PathUtil
    {
        /// <summary>
        /// Everything before the last "/Assets" in the data path plus a slash, for example
        /// "/Proj/Assets" becomes "/Proj/".
        /// </summary>
        private static string projectFolder =
            Application.dataPath.Substring( 0, Application.dataPath.LastIndexOf( "/Assets" ) ) + "/";

        private string assetPath;

        /// <summary>
        /// The ProjectPath is everything after the project folder in the full filename, the project folder is the folder  
        /// that the Assets folder is under
        /// </summary>
        public string ProjectPath { get; private set; }

        /// <summary>
        /// The Full File Path,  in the editor inspector for a file if you check Debug you can get the full filepath under neath
        /// the big empty space below the preview
        /// </summary>
        public string Filepath { get; private set; }

        /// <summary>
        /// The Filename minus the extension,  "scene.cs" the Filename would be "scene"
        /// </summary>
        public string Filename { get; private set; }

        /// <summary>
        /// The Extension of the file,  "scene.cs" the Extension would be "cs"
        /// </summary>
        public string Extension { get; private set; }

        /// <summary>
        /// A string of folders that are in the active folder structure must be in between 'root' or other folders
        /// (that's what the FolderString is),  the full folder structure of the file
        /// </summary>
        public string FoldersString { get; private set; }

        /// <summary>
        /// The Foldes are, for example... "MyFolder/OtherFolder/OtherOtherFolder",  the folders inside this file +
        /// project folder + filename + extension = filepath
        /// </summary>
        public string[] Folders { get; private set; }

        public static string ProjectFolder
        {
            get { return projectFolder; }
        }

        /// <summary>
        /// The AssetPath starts with "Assets" and ends with the filename, with the extension removed,  this is the string for
        /// assets that are managed by unity,  "Assets/Resources/MyScene", -- something like that
        /// </summary>
        public string AssetPath
        {
            get
            {
                if ( string.IsNullOrEmpty( assetPath ) ) {
                    assetPath = FileToAssetPath( Filepath );
                }

                return assetPath;
            }
        }

        /// <summary>
        /// Initializes the path to a file,  pass in an Asset Path like "Assets/Folder/Filename.cs"
        /// </summary>
        public PathUtil( string postProcessPath )
        {
            // Logged on every construction, including inside the editor.
            Log.Error("Utils", "You are using an PathUtil outside of the unity editor. This util creates a lot of garbage because of the string ops in the constructor. Consider using the PathAttribute or this classes static methods at runtime");
            
            // Splitting on both '/' and '.' means a path such as "Assets/A/b.c" yields Folders
            // {Assets, A}, Filename "b" and Extension "c"; a dotted folder or a name with two dots
            // shifts these parts.
            var str = postProcessPath.Split( new char[] { '/', '.' } );
            ProjectPath = postProcessPath;

            FoldersString = GetFolderPath( str );
            // A path without any '/' or '.' gives a single part, and index -1 throws.
            Filename      = str[str.Length - 2];
            Extension     = str[str.Length - 1];

            var filePathBuilder = new StringBuilder();
            filePathBuilder.Append( ProjectFolder );

            // Only when there are no folders, giving a double slash after the project folder.
            if ( Folders.Length == 0 ) {
                filePathBuilder.Append( "/" );
            }

            for ( var i = 0; i < Folders.Length; i++ ) {
                filePathBuilder.Append( Folders[i] );
                filePathBuilder.Append( "/" );
            }

            filePathBuilder.Append( Filename );
            filePathBuilder.Append( "." );
            filePathBuilder.Append( Extension );

            Filepath = filePathBuilder.ToString();
        }

        private string GetFolderPath( string[] pathParts )
        {
            var folderBuilder = new StringBuilder( "" );
            // The last two parts are the name and extension, so all earlier parts are folders.
            var folderLength  = pathParts.Length - 2;
            // Also fills Folders as a side effect, which the constructor relies on right after
            // this call.
            Folders = new string[folderLength];

            for ( var i = 0; i < folderLength; i++ ) {
                Folders[i] = pathParts[i];
                folderBuilder.Append( pathParts[i] );
                folderBuilder.Append( "/" );
            }

            return folderBuilder.ToString();
        }

        /// <summary>
        /// Gets a filepath in the format of the projectFolder,  gets a file path given a sub folder and the FILE name with extension... (will not remove extension)
        /// </summary>
        public static string GetFilepath( string subfolder, string filename = null )
        {
            return Application.dataPath + "/" + subfolder + "/" + filename;
        }

        /// <summary>
        /// Gets the extension after the last '.' of a path without the dot, or null when there is none
        /// </summary>
        public static string GetExtension( string path )
        {
            // Uses the last dot, so "a.tar.gz" gives "gz", while RemoveExtension cuts at the first
            // dot.
            var index = path.LastIndexOf( "." );

            if ( index != -1 ) {
                return path.Substring( index + 1 );
            }

            return null;
        }

        /// <summary>
        /// Removes any extension on a filename,  returns up to the first extension (so it wont work on file names that have all ready had extensions removed)
        /// </summary>
        public static string RemoveExtension( string filepath )
        {
            // The first dot in the whole path is used, so a dot in a folder name truncates the
            // path there.
            var index = filepath.IndexOf( "." );

            if ( index == -1 ) {
                return filepath;
            }

            var str = filepath.Substring( 0, index );
            return str;
        }

        /// <summary>
        /// Converts an asset path to a filepath,  asset paths are relative to the project folder, this converts the filepath
        /// to the full project filepath that FileIO operations will use
        /// </summary>
        public static string AssetToFilepath( string assetPath )
        {
            // Only logs; the project folder is still prepended.
            if ( !assetPath.StartsWith( "Assets" ) ) {
                Log.Error( "Utils", "Asset path did not start with Assets, this is not an asset path." );
            }

            return projectFolder + assetPath;
        }

        /// <summary>
        /// Given a fileapath that is the full address of a file, it gets the portion starting at the 'Assets' folder
        /// </summary>
        public static string FileToProjectPath( string filePath )
        {
            // Despite the name, this returns the part starting at the first "Assets", the same
            // form as an asset path.
            if ( filePath.StartsWith( "Assets" ) ) {
                return filePath;
            }

            var index = filePath.IndexOf( "Assets" );

            if ( index == -1 ) {
                return null;
            }

            return filePath.Substring( index );
        }

        /// <summary>
        /// Takes a path that is under 'Assets' folder and gets the path relative to the project folder
        /// </summary>
        public static string FileToAssetPath( string filePath, bool removeExtension = true )
        {
            // Input already starting with "Assets" is returned unchanged, with its extension kept
            // even when removeExtension is true.
            if ( filePath.StartsWith( "Assets" ) ) {
                return filePath;
            }

            // Only works when the path contains Application.dataPath; otherwise "Assets" is simply
            // prefixed to the full path.
            var relpath = "Assets" + filePath.Replace( Application.dataPath, "" );


            if ( removeExtension ) {
                return RemoveExtension( relpath );
            }
            else {
                return relpath;
            }
        }

        /// <summary>
        /// Given a filepath that has "Resources" somewhere in it, it creates the resource path for that file
        /// </summary>
        public static string FileToResourcePath( string filePath )
        {
            var index = filePath.IndexOf( "Resources" );

            if ( index == -1 ) {
                return filePath;
            }

            // Ten is the length of "Resources/", so ".../Resources/UI/icon.png" becomes "UI/icon".
            return RemoveExtension( filePath.Remove( 0, index + 10 ) );
        }

        /// <summary>
        /// Gets the path relative to the given subfolder path, example:  pass in ("/Assets/Project/MySub/MyFile.cs", "/MySub") output: "/MyFile.cs"
        /// </summary>
        public static string FileToRelativePath( string filepath, string subfolder, bool removeExtension = true )
        {
            if ( string.IsNullOrEmpty( subfolder ) ) {
                Log.Error("Utils", "Subfolder was null, couldn't convert filepath to relative path under the subfolder");
                return filepath;
            }
            
            Log.ErrorIf( "Utils", !filepath.Contains( subfolder ), "Filepath '" + filepath + "' does not contain the subfolder: '" + subfolder + "'" );
            // The subfolder is resolved under Application.dataPath with a trailing slash, so the
            // result has no leading slash.
            var folderPath     = PathUtil.GetFilepath( subfolder );
            var relPath        = (filepath.Replace( folderPath, "" ));

            if ( removeExtension ) {
                return RemoveExtension( relPath );
            }
            else {
                return relPath;
            }
        }

        /// <summary>
        /// Gets the FILE name of an absolute filepath
        /// </summary>
        public static string FileToFilename( string filepath, bool removeExtension = true )
        {
            var index = filepath.LastIndexOf( "/" );

            if ( index == -1 ) {
                return filepath;
            }

            var str = filepath.Substring( index + 1 );

            if ( removeExtension ) {
                return RemoveExtension( str );
            }
            else {
                return str;
            }
        }

        /// <summary>
        /// Converts a given filepath to the given PathType
        /// </summary>
        public static string ConvertFilepath( string filepath, string subfolder, PathType type )
        {
            // Only the Relative type needs the subfolder; all others go to the two-argument
            // overload.
            if ( type == PathType.Relative ) {
                return FileToRelativePath( filepath, subfolder, true );
            }
            else {
                return ConvertFilepath( filepath, type );
            }
        }

        /// <summary>
        /// Converts a given filepath to the given PathType
        /// </summary>
        public static string ConvertFilepath( string filepath, PathType type )
        {
            switch ( type ) {
            case PathType.File:
                // Returns the path unchanged and logs an error.
                Log.Error( "Utils", "No conversion necessary..." );
                return filepath;
            case PathType.Asset:
                return FileToAssetPath( filepath );
            case PathType.Resource:
                return FileToResourcePath( filepath );
            case PathType.ProjectPath:
                return FileToProjectPath( filepath );
            case PathType.Relative:
                Log.Error( "Utils", "Can't convert to a relative path without the relative folder, use the alternative overloaded method" );
                return filepath;
            case PathType.Name:
                return FileToFilename( filepath );
            default:
                Log.Error( "Utils", "Conversion not implemented for: " + type );
                return filepath;
            }
        }
    }
}
