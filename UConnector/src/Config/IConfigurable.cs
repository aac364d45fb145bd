using System.Collections.Generic;

namespace UConnector.Config
{
    public interface IConfigurable
    {
        string Name { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Get the options that should be set.
        /// </summary>
        IEnumerable<Option> GetOptions();

        void SetOptions(IEnumerable<Option> configOptions);
    }
}
