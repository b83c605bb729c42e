/*
 * Loads and saves six framework rule types in a fixed order from a dataset definition stored in
 * Resources: game events, goals, achievements, notification configs, localisation languages and
 * quality settings.
 */
using System;
using PRIBEVAN.Localisation;
using PRIBEVAN.Notifications;
using PRIBEVAN.Storage;

using Partner;

namespace PRIBEVAN
{
    public class FrameworkRules : GameRules<FrameworkRules>, IInitialise
    {
        /// <summary>
        /// Load rules using the bundled dataset definition
        /// </summary>
        public override bool LoadAllRules()
        {
            // Passing true sets every rule to load from Resources in DontSave mode.
            if (!TryLoadRuleCollectionDatasetDefinition<FrameworkRules>(out RuleDatasetDefinition dataset, true))
            {
                Log.Error("Failed to load rules from current dataset");
                return false; 
            }
            return LoadAllRules(dataset);
        }

        public override bool LoadAllRules(RuleDatasetDefinition datasetDefinition)
        {
            // Clears the static path caches and subclass data first, so paths are rebuilt from the
            // new definition.
            Clear();
            // The && chain stops at the first type that fails, leaving later types unloaded.
            var success =
                LoadFrom<IGameEvent>(datasetDefinition) &&
                LoadFrom<IGoal>(datasetDefinition) &&
                LoadFrom<IAchievement>(datasetDefinition) &&
                LoadFrom<INotificationConfig>(datasetDefinition) &&
               LoadFrom<ILocalisationLanguage>(datasetDefinition) &&
                        LoadFrom<IQualitySetting>(datasetDefinition);

            if (!success)
            {
                Log.Error("Rules", "Rules failed to load - loaders are : " + (_loaders.IsNullOrEmpty() ? "null" : _loaders.Count.ToString()));
                return false;
            }

            // Processors run only after all six types have loaded.
            PostProcess();
            GC.Collect(0, GCCollectionMode.Forced);

            return success;
        }

        /// <summary>
        /// Save rules using the dataset definition
        /// </summary>
        public override bool SaveAllRules()
        {
           
            // Passing false keeps each definition's own location and save mode, so every rule is
            // saved where it is configured.
            if (!TryLoadRuleCollectionDatasetDefinition<FrameworkRules>(out RuleDatasetDefinition dataset, false))
            {
                Log.Error("Failed to load rules from current dataset");
                return false; 
            }
            
            return SaveAllRules(dataset);
        }
        
        public override bool SaveAllRules(RuleDatasetDefinition datasetDefinition)
        {
            // Saves in the same order as loading; the first failed save skips the rest.
            return
                SaveTo<IGameEvent>(datasetDefinition) &&
                SaveTo<IGoal>(datasetDefinition) &&
                SaveTo<IAchievement>(datasetDefinition) && 
                SaveTo<INotificationConfig>(datasetDefinition) &&
                SaveTo<ILocalisationLanguage>(datasetDefinition) &&
                        SaveTo<IQualitySetting>(datasetDefinition);
        }
        

    }
}
