/*
 * Configuration collection of PathElement entries, keyed by their path value.
 */
using System.Configuration;

namespace UConnector.Config.Configuration
{
    public class PathElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            // Lets the config file use add, remove and clear tags; a second add with the same path
            // is rejected as a duplicate.
            get { return ConfigurationElementCollectionType.AddRemoveClearMap; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new PathElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((PathElement)element).Path;
        }
    }
}
