using System;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN.Storage;
using UnityEngine;

namespace Model
{
    /// <summary>
    /// AllowMultiple lets one target carry several versions or categories.
    /// </summary>
    [AttributeUsage( AttributeTargets.All, AllowMultiple = true )]
    public class DataModelAttribute : PropertyAttribute, PRIBEVAN.ICategory
    {
        public int DataModelVersion { get; private set; }
        public DataModelMode Mode { get; private set; }
        public string Category { get; private set; }
        public List<Type> Dependencies { get; private set; }
        
        /// <summary>
        /// Specifies that a DataModel subset uses storage. This is a step needed to
        /// auto-generate settings scripts and allows us to set settings inside the editor.
        /// </summary>
        /// <param name="dataModelVersion">for e.g. settings, there's deprecated entries and new entries.</param>
        /// <param name="mode">specify how the settings subset will be regenerated</param>
        /// <param name="subsetCategory">optional, featurePath will be used to sort menu items</param>
        /// <param name="requires">Allows us to determine that this subset requires another storage object to be loaded first</param>
        public DataModelAttribute() : this( 0, DataModelMode.DontSave ) { }
        public DataModelAttribute( DataModelMode mode ) : this( 0, mode ) { }
        public DataModelAttribute( int dataModelVersion, DataModelMode mode, string subsetCategory = null, params Type[] requires )
        {
            DataModelVersion = dataModelVersion;
            Mode = mode;
            Category = subsetCategory;
            // Dependencies is always a new list, and it stays empty when no requires are given.
            Dependencies = Dependencies = new List<Type>();

            // For now we only want to allow storage variables
            foreach ( var types in requires )
            {
                // Types that do not implement IStorage, directly or by inheritance, are dropped
                // without notice, so Dependencies can be shorter than requires. Passing null
                // explicitly for requires throws.
                if(types.GetInterfaces().Contains(typeof(IStorage)))
                    Dependencies.Add( types );
            }
        }
    }
}
