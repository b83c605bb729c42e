using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using PRIBEVAN.Storage;

namespace Partner
{
    /// <summary>
    /// A rule manager's dataset: its own storage (format, location, subdirectory) and one
    /// RuleDefinition per rule type it loads, keyed by that type.
    /// </summary>
    public class RuleDatasetDefinition : IDataStore
    {
        /// <summary>
        /// The manager class, e.g. "PRIBEVAN.FrameworkRules, Assembly-CSharp".
        /// </summary>
        public Type RuleCollectionType { get; set; }
        public StorageFormat Format { get; set; }
        public StorageLocationType Location { get; set; }
        public string Subdirectory { get; set; }

        /// <summary>
        /// Keys are assembly-qualified type names in the file, e.g. "PRIBEVAN.IGoal, Assembly-CSharp".
        /// </summary>
        public Dictionary<Type, RuleDefinition> Definitions { get; set; } = new Dictionary<Type, RuleDefinition>();

        [JsonIgnore]
        public bool HasDefinitions => Definitions != null && Definitions.Count > 0;

        /// <summary>
        /// Names the dataset by manager, location and subdirectory, e.g. "FrameworkRules@Resource:".
        /// </summary>
        [JsonIgnore]
        public string StorageID => (RuleCollectionType == null ? "?" : RuleCollectionType.Name) + "@" + Location + ":" + Subdirectory;

        /// <summary>
        /// A definition read without its RuleType takes its key, and every definition gets its ID.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (Definitions == null)
            {
                return;
            }

            foreach (var pair in Definitions)
            {
                if (pair.Value == null)
                {
                    continue;
                }

                if (pair.Value.RuleType == null)
                {
                    pair.Value.RuleType = pair.Key;
                }

                pair.Value.RefreshID();
            }
        }
    }
}
