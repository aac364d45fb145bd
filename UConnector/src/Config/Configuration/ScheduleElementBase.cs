/*
 * Abstract base that gives configuration elements two optional attributes, isEnabled and
 * description, read and written through the ConfigurationElement indexer.
 */
using System.Configuration;

namespace UConnector.Config.Configuration
{
    /// <summary>
    /// Base class for schedule elements.
    /// </summary>
    public abstract class ScheduleElementBase : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a value indicating whether the execution is enabled or disabled.
        /// </summary>
        [ConfigurationProperty("isEnabled", IsRequired = false, DefaultValue = true)]
        public bool IsEnabled
        {
            get
            {
                // An absent isEnabled attribute reads as true because of DefaultValue, so elements
                // are enabled unless they are turned off.
                return (bool)this["isEnabled"];
            }

            set
            {
                // Setting a value changes only the element in memory until the configuration is
                // saved.
                this["isEnabled"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a description of the element.
        /// </summary>
        [ConfigurationProperty("description", IsRequired = false)]
        public string Description
        {
            get
            {
                return (string)this["description"];
            }

            set
            {
                this["description"] = value;
            }
        }
    }
}
