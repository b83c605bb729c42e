/*
 * Routes asset add, update, delete and move notifications to IPostProcessor implementations chosen
 * by file extension. Initialise runs SetupLoaders, which creates an instance of each
 * IPostProcessor type that TypeUtil finds, using its parameterless constructor. It then groups
 * these instances in a dictionary keyed by extension. Initialise must run before any On* call,
 * because the dictionary stays null until then. Each On* call takes the path's extension, finds
 * its group, and forwards the call to the first matching processor after SortByPriority ordering.
 * When that processor reports success and OnPostProcessed has a subscriber, the event is raised
 * with a PathUtil and the operation kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN.Sorting;
using Object = UnityEngine.Object;
using System.Text.RegularExpressions;

namespace PRIBEVAN
{
    /// <summary>
    /// Finds all derived types implementing 'IPostProcessor' in the codebase, so we can perform custom
    /// operations on any assets that are added, updated, deleted or moved
    /// </summary>
    public class AssetPostProcessManager : EditorSingleton<AssetPostProcessManager>, IEditor
    {
        #region Variables

        /// <summary>
        /// Maps an extension that includes its dot, such as '.png', to its group of processors; the
        /// dictionary uses the default case-sensitive string comparer.
        /// </summary>
        private Dictionary<string, IPostProcessorGroup> _fileTypeLoaders;
        /// <summary>
        /// Paths whose next add or update should be skipped; each entry suppresses one
        /// OnAddOrUpdate call for that exact path string.
        /// </summary>
        private List<string> _ignoreFileUpdates;

        /// <summary>
        /// Receives the processed path wrapped in a PathUtil; for moves this is the destination
        /// path.
        /// </summary>
        public Action<PathUtil, PostProcessOperation> OnPostProcessed;

        #endregion

        #region Private Methods

        /// <summary>
        /// Created lazily, so IgnoreNextFileUpdate works even before Initialise has run.
        /// </summary>
        private List<string> IgnoredFileUpdates
        {
            get
            {
                if (_ignoreFileUpdates == null)
                {
                    _ignoreFileUpdates = new List<string>();
                }

                return _ignoreFileUpdates;
            }
        }

        /// <summary>
        /// Tells the 'AssetPostProcessManager' to ignore a file being added or updated until after
        /// the next 'file operation'
        /// </summary>
        public void IgnoreNextFileUpdate(string path)
        {
            // Duplicates are kept, so queuing the same path twice skips its next two add or update
            // calls; OnDelete and OnMove never consult this list.
            IgnoredFileUpdates.Add(path);
        }

        /// <summary>
        /// Checks if a file should be ignored in any post processing
        /// </summary>
        public bool IsIgnored(string path)
        {
            // Exact string comparison, so 'Assets/a.txt' and 'assets/a.txt' are different entries.
            return IgnoredFileUpdates.Contains(path);
        }

        /// <summary>
        /// Finds all derived types of 'IPostProcessor',  these implementations deal with different file types
        /// when adding/removing/updating 
        /// </summary>
        private void SetupLoaders()
        {
            _fileTypeLoaders = new Dictionary<string, IPostProcessorGroup>();

            var lowestDerivedTypeNames = new string[] {};
            var derivedTypes = new Type[] {};
            // TypeUtil fills both arrays through the ref parameters; the empty arrays are only
            // starting values.
            TypeUtil.GetCachedDerivedTypes( typeof(IPostProcessor), ref lowestDerivedTypeNames, ref derivedTypes, ExcludeType.Protocol );

            // create an instance of all the post processors, so we can sort them by file extension and type
            // ============================================================================================
            var loaders = new List<IPostProcessor>();
            
            for ( var i = 0; i < derivedTypes.Length; i++ ) {
                var type = derivedTypes[i];
                // Only parameterless constructors are used; a processor type without one is logged
                // and skipped.
                var ctor = type.GetConstructor( new Type[] {});
                
                Log.ErrorIf("Processor", ctor == null, "Type constructor was null for type: '" + type + "'");
                if ( ctor == null ) {
                    continue;
                }
                
                var instance = ctor.Invoke( new object[] {} );
                
                Log.ErrorIf("Processor", instance == null, "Invocated constructor of type: '" + type + "' returned null ref");

                // A null instance passes this cast as null and is skipped below; an object that
                // does not implement IPostProcessor would make the cast throw
                // InvalidCastException.
                var loader = (IPostProcessor)instance;

                if ( loader != null ) {
                    loaders.Add( loader );
                }
            }
            
            // sort out the processors by extension, so when we get an extension we can figure out what loader to use...
            // ============================================================================================
            Log.ErrorIf( "Editor", loaders.IsNullOrEmpty(), "Could not find any asset post processors derived from '" + typeof(IPostProcessorGroup) + "'" );
            
            foreach ( var processor in loaders ) {
                // An extension such as 'png' with no dot is rejected, because lookups always add a
                // leading dot before searching the dictionary.
                if ( !processor.Extension.Contains( "." ) ) {
                    Log.Error( "Processor", "Processor does not contain a valid filetype extension, format should be: '.json', etc. Type was '" + processor.GetType() + "'" );
                    continue;
                }

                // Only the first processor seen for an extension builds the group. The group
                // gathers every loader that matches by EqualsInvariantLower, so later processors
                // with the same key are already included.
                if ( !_fileTypeLoaders.ContainsKey( processor.Extension ) ) {
                    var extProcessors = loaders.FindAll( ( other ) => other.Extension.EqualsInvariantLower( processor.Extension ) );
                    var group = new PostProcessorGroup( processor.Extension, extProcessors.ToArray() );
                    _fileTypeLoaders.Add( processor.Extension, group );
                }
            }
        }

        #endregion

        #region IManager Implementation

        public void Initialise()
        {
            SetupLoaders();
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to StopGame are compiled away unless
        /// UNITY_EDITOR is defined.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void StopGame()
        {
        }

        #endregion

        #region IEditor Implementation

        public void Reset()
        {
        }

        #endregion
        
        #region IAssetPostProcessor Interface

        /// <summary>
        /// Returns true only when a processor handled the path and OnPostProcessed had a
        /// subscriber. An ignored path is removed from the list once and returns false without
        /// reaching any processor.
        /// </summary>
        public virtual bool OnAddOrUpdate( string path )
        {
            if ( IsIgnored( path ) ) {
                IgnoredFileUpdates.Remove( path );
                return false;
            }

            // For example, 'Assets/Data/config.txt' gives 'txt', and GetLoader turns that into
            // '.txt' to find the TxtPostProcessor group.
            var extension = PathUtil.GetExtension( path );
            IPostProcessor handler;
            if ( GetLoader( extension, path, out handler ) ) {
                if ( handler.OnAddOrUpdate( path ) ) {
                    if ( OnPostProcessed != null ) {
                        RaiseFilePostProcessed( path, PostProcessOperation.AddedOrUpdated );
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same lookup and notification as OnAddOrUpdate, but without the ignore-list check.
        /// </summary>
        public virtual bool OnDelete( string path )
        {
            var extension = PathUtil.GetExtension( path );
            IPostProcessor handler;
            if ( GetLoader( extension, path, out handler ) ) {
                if ( handler.OnDelete( path ) ) {
                    if ( OnPostProcessed != null ) {
                        RaiseFilePostProcessed( path, PostProcessOperation.Deleted );
                        return true;
                    }
                }
            }

            return false;
        }

        public virtual bool OnMove( string from, string to )
        {
            // The extension comes from the old path, while Criteria regexes are tested against the
            // new one. Moving 'Assets/a.txt' to 'Assets/b/a.txt' picks the '.txt' group and
            // matches against 'Assets/b/a.txt'.
            var extension = PathUtil.GetExtension( from );
            IPostProcessor handler;
            if ( GetLoader( extension, to, out handler ) ) {
                if ( handler.OnMove( from, to ) ) {
                    if ( OnPostProcessed != null ) {
                        RaiseFilePostProcessed( to, PostProcessOperation.Moved );
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Get Loader

        private void RaiseFilePostProcessed( string postProcessPath, PostProcessOperation opType )
        {
            // PathUtil splits the path on '/' and '.' and takes the last two parts as file name
            // and extension.
            var path = new PathUtil( postProcessPath );
            if ( OnPostProcessed != null ) {
                OnPostProcessed( path, opType );
            }
        }

        private IPostProcessorGroup GetGroupForFileType( string fileExtension )
        {
            // GetExtension returns extensions without a dot, while dictionary keys include one.
            if ( !fileExtension.StartsWith( "." ) ) {
                fileExtension = "." + fileExtension;
            }

            if ( _fileTypeLoaders.ContainsKey( fileExtension ) ) {
                return _fileTypeLoaders[fileExtension];
            }

            return null;
        }

        private bool GetLoader( string fileExtension, string path, out IPostProcessor loader )
        {
            loader = null;

            // A path with no dot makes GetExtension return null, so no processor is looked up.
            if ( string.IsNullOrEmpty( fileExtension ) ) {
                return false;
            }

            if ( !fileExtension.StartsWith( "." ) ) {
                fileExtension = "." + fileExtension;
            }

            var group = GetGroupForFileType( fileExtension );
            
            if ( group == null ) {
                loader = null;
                return false;
            }

            if ( group.HasCriteriaProcessors() ) {
                // An empty Criteria string, which each concrete processor here returns, matches
                // any path under Regex.IsMatch.
                var validLoaders = Match.FindAll( group.CriteriaProcessors, ( processor ) => Regex.IsMatch( path, processor.Criteria ) ).ToList();

                if ( validLoaders.Count != 0 ) {
                    // When several processors match, SortByPriority decides which comes first, and
                    // only that one is used.
                    validLoaders.Sort( new SortByPriority<IPostProcessor>() );
                    loader = validLoaders.First();

                    return true;
                }
            }

            // Reached when the group has no processors or no Criteria matched the path; the error
            // is logged and the method returns false.
            Log.ErrorIf( "Editor", loader == null, "The default asset post processor was null for the extension: '" + fileExtension +
                                                "' this is kind of impossible, since groups should only be created when there is at least one processor for it..." );
            
            return (loader != null);
        }

        #endregion
    }
}
