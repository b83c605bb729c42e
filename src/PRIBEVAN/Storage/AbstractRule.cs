using Newtonsoft.Json;

namespace PRIBEVAN.Storage
{
    /// <summary>
    /// Base of the plain data rules. PreProcess runs the subclass's OnPreProcess check, so a
    /// subclass only overrides the step it needs.
    /// </summary>
    public abstract class AbstractRule : IStorage
    {
        /// <summary>
        /// Written first. A collection fills it from the entry's key when the file leaves it out.
        /// </summary>
        [JsonProperty(Order = -4)]
        public string Name { get; set; }

        public void PreProcess()
        {
            OnPreProcess();
        }

        public virtual void Process()
        {
        }

        public virtual void PostProcess()
        {
        }

        protected virtual void OnPreProcess()
        {
        }
    }
}
