/*
 * Saves only the GameProperty collection when saving a dataset definition.
 */
using Partner;
using UnityEngine;

namespace PRIBEVAN
{
    public class GlobalProperties : AbstractGameProperties<GlobalProperties>
    {
        public override bool SaveAllRules(RuleDatasetDefinition datasetDefinition)
        {
            return SaveTo<GameProperty>(datasetDefinition);
        }

    }
}
