/*
 * Adds game properties with internal access through the inherited static Add, and saves only the
 * GameProperty collection of a dataset.
 */
using Partner;

namespace PRIBEVAN
{
    public class InternalProperties : AbstractGameProperties<InternalProperties>
    {

        public static void AddInternal<TPropertyType>(string name, TPropertyType value)
        {
            Add(new GameProperty(name, value, PropertyAccess.Internal));
        }

        public override bool SaveAllRules(RuleDatasetDefinition datasetDefinition)
        {
            return SaveTo<GameProperty>(datasetDefinition);
        }
    }
}
