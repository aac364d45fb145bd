using System.Collections.Generic;
using UConnector.Config.Extensions;

namespace UConnector.Config
{
    /// <summary>
    /// Base of the cogs whose public properties are set as options from the configuration.
    /// </summary>
    public abstract class Configurable : IConfigurable
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public IEnumerable<Option> GetOptions()
        {
            return this.GetConfiguableOptions();
        }

        public void SetOptions(IEnumerable<Option> configOptions)
        {
            foreach (var option in configOptions)
            {
                this.SetOption(option);
            }
        }
    }
}
