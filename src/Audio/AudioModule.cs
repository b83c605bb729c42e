/*
 * Finds, loads and saves JSON files that hold lists of audio event mappings. Loading goes through
 * Unity Resources with an extension-less path, and Newtonsoft turns the text into a list. Saving
 * builds an absolute path under Application.dataPath with a .json extension and writes the list as
 * indented JSON. A missing, empty or unparsable file gives an empty list rather than an exception.
 * CreateMapping builds fresh mapping instances for callers such as AudioExporter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Audio
{
    public class AudioModule : Shared.Module
    {
        /// <summary>
        /// Folder for audio related modules.
        /// </summary>
        public const string AudioFolder = "Audio";
        /// <summary>
        /// The JSON text of an empty object, which WriteEventMappings writes when the target file
        /// does not exist yet.
        /// </summary>
        public const string EmptyJsonContent = "{\n}";

        /// <summary>
        /// Initialise new instance with no name
        /// </summary>
        public static T CreateMapping<T>() where T : IAudioEventMapping, new()
        {
            var mapping = new T();
            return mapping;
        }
        
        /// <summary>
        /// Initialise new instance and automatically call update to generate hash and type list
        /// </summary>
        public static T CreateMapping<T>(string defaultName) where T : IAudioEventMapping, new()
        {
            var mapping = new T();
            // Update runs on the local variable before it is returned, so when the mapping is a
            // struct the returned copy carries its effects.
            mapping.Update(defaultName);
            return mapping;
        }
        
        public static void ReadEventMappings(string modulePath, out string text)
        {
            // text is assigned on every path and stays empty when the path is rejected, the asset
            // is missing or its text is empty.
            text = string.Empty;

            // Resources.Load takes paths without a file extension, so any dot is rejected, e.g.
            // "Audio/Events.json", or a dot in a folder name.
            if ( modulePath.Contains( "." ) )
            {
                Debug.LogError($"Invalid audio mapping module path, contains extension: {modulePath}");
                return;
            }

            var file = Resources.Load<TextAsset>( modulePath );
            if (file == null || string.IsNullOrEmpty( file.text ))
            {
                text = string.Empty;
                return;
            }

            text = file.text;
        }

        public static string GetModuleProjectPath(string modulePath)
        {
            // For example, "Audio/Events" becomes "Modules/AudioModule/Resources/Audio/Events".
            var path = $"Modules/{nameof( AudioModule )}/Resources/{modulePath}";
            return path;
        }

        public static string GetModuleFilepath( string modulePath )
        {
            return GetModuleFilepath( modulePath, null );
        }
        
        public static string GetModuleFilepath( string modulePath, string extension )
        {
            // Makes "json" and ".json" both become ".json"; a null or empty extension adds
            // nothing.
            if ( !string.IsNullOrEmpty( extension ) && !extension.StartsWith(".") )
                extension = "." + extension;
            
            var filepath = $"{ Application.dataPath }/{ GetModuleProjectPath( modulePath ) }{ extension }";
            return filepath;
        }
        
        /// <summary>
        /// Calls are dropped unless UNITY_EDITOR is defined where they are made, so player builds
        /// do not write files.
        /// </summary>
        [Conditional( "UNITY_EDITOR" )]
        public static void WriteEventMappings<TMapping>(string modulePath, List<TMapping> map) where TMapping : struct, IAudioEventMapping
        {
            // This is the same Resources file that LoadEventMappings later finds through the
            // extension-less path.
            var filepath = GetModuleFilepath( modulePath, "json");
            
            try
            {
                if(!File.Exists(filepath))
                    File.WriteAllText( filepath, EmptyJsonContent );

                var json = JsonConvert.SerializeObject( map, Formatting.Indented);
                File.WriteAllText( filepath, json );
            }
            catch (Exception ex)
            {
                // IO or serialisation failures are logged and swallowed, and the method returns
                // normally either way.
                Debug.LogError($"AudioExporter: Failed to save audio events to filepath:{filepath}" +
                               $". Encountered: \n{ex}");
            }
        }

        public static List<TMapping> LoadEventMappings<TMapping>(string resourcePath) where TMapping : struct, IAudioEventMapping
        {
            ReadEventMappings(resourcePath, out var json);
            // A missing or empty resource yields a new empty list, which AudioExporter.Load reads
            // as nothing loaded.
            if(string.IsNullOrEmpty(json))
                return new List<TMapping>();
            
            try
            {
                return JsonConvert.DeserializeObject<List<TMapping>>( json );
            }
            catch (Exception ex)
            {
                // A malformed file is logged and also yields an empty list, so by the result alone
                // it looks the same as a missing file.
                Debug.LogError($"AudioExporter: Failed to deserialize audio events from:{resourcePath}" +
                               $". Encountered: \n{ex}");
                return new List<TMapping>();
            }
        }
        
    }
}
