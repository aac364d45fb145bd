/*
 * Configuration element with one required path attribute, which is also its key, so each path can
 * appear only once in a PathElementCollection.
 */
using System.Configuration;

namespace UConnector.Config.Configuration
{
    public class PathElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        [ConfigurationProperty("path", IsRequired = true, IsKey = true)]
        public string Path
        {
            get
            {
                return (string)this["path"];
            }

            set
            {
                this["path"] = value;
            }
        }
    }
}
