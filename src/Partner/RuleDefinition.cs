using System;
using Model;
using Newtonsoft.Json;
using PRIBEVAN;
using PRIBEVAN.Storage;

namespace Partner
{
    /// <summary>
    /// Where and how one rule type of a dataset is stored, and whether it is saved back.
    /// </summary>
    public class RuleDefinition : IDataStore
    {
        /// <summary>
        /// The rule's data type, e.g. "PRIBEVAN.IGoal, Assembly-CSharp". A dataset fills it from
        /// the definition's key when the file leaves it out.
        /// </summary>
        public Type RuleType { get; set; }
        public DataModelMode DataModelMode { get; set; }
        public StorageFormat Format { get; set; }
        public StorageLocationType Location { get; set; }
        public string Subdirectory { get; set; }

        /// <summary>
        /// Names the stored item: location, subdirectory, rule file and format, e.g.
        /// "Resource:/GoalRules.json". Built by RefreshID, so it follows changes to the fields.
        /// </summary>
        [JsonIgnore]
        public string StorageID { get; private set; }

        public void RefreshID()
        {
            var ruleFile = RuleType == null ? "?" : RuleUtil.GetRuleFilename(RuleType);
            StorageID = Location + ":" + Subdirectory + "/" + ruleFile + RuleUtil.GetStorageFormatExtension(Format);
        }
    }
}
