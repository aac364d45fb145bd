/*
 * Maps the uConnector section of the application's configuration file: the folders scanned for
 * tasks and assemblies, the operations folder and the addMissingOperationOptions flag. Instance
 * reads the section once through ConfigurationManager and keeps it in a static field for every
 * later call.
 */
using System.Configuration;

namespace UConnector.Config.Configuration
{
    public class UConnectorSection : ConfigurationSection
    {
        private static UConnectorSection _instance;

        public static UConnectorSection Instance
        {
            get
            {
                if (_instance == null)
                {
                    object section = ConfigurationManager.GetSection("uConnector");
                    if (section == null)
                    {
                        // A missing section throws on every access, because nothing is cached
                        // until a read succeeds.
                        throw new System.NullReferenceException("uConnector section must be present in the config file.");
                    }
                    // The cast fails if the section is registered with a handler type other than
                    // this class.
                    _instance = (UConnectorSection)section;
                }

                return _instance;
            }
        }

        [ConfigurationProperty("taskPaths", IsRequired = true)]
        public PathElementCollection TaskPaths
        {
            get { return ((PathElementCollection)(base["taskPaths"])); }
            set { base["taskPaths"] = value; }
        }

        /// <summary>
        /// When the element is absent, this yields an empty collection rather than null.
        /// </summary>
        [ConfigurationProperty("assemblyPaths", IsRequired = false)]
        public PathElementCollection AssemblyPaths
        {
            get { return ((PathElementCollection)(base["assemblyPaths"])); }
            set { base["assemblyPaths"] = value; }
        }

        /// <summary>
        /// <see cref="OperationBuilder"/>.
        /// </summary>
        [ConfigurationProperty("addMissingOperationOptions", IsRequired = false)]
        public bool AddMissingOperationOptions
        {
            // With no DefaultValue, an absent attribute reads as false.
            get { return (bool)this["addMissingOperationOptions"]; }
            set { this["addMissingOperationOptions"] = value; }
        }

        [ConfigurationProperty("operationsPath", IsRequired = true)]
        public string OperationsPath
        {
            get { return (string)this["operationsPath"]; }
            set { this["operationsPath"] = value; }
        }
    }
}
