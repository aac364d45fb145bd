/*
 * Defines the "conf" configuration element and the collection that holds it. Each conf pairs a
 * required, unique name with a nested set of options. The collection keys its entries by that
 * name, so the name is how callers look a conf up. AddOrGet gives callers one entry point that
 * either finds an existing conf or creates it.
 */
using System.Configuration;
using Common.Logging;

namespace UConnector.Config.Configuration
{
    public class ConfigElement : ConfigurationElement
    {
        /// <summary>
        /// Being the key, two confs with the same name map to one entry.
        /// </summary>
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("options")]
        public OptionElementCollection Options
        {
            get { return (OptionElementCollection)this["options"]; }
            set { this["options"] = value; }
        }
    }

    public class ConfigElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "conf";
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ConfigElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ConfigElement)element).Name;
        }

        /// <summary>
        /// BaseGet returns null when no conf has this name. In that case a new conf is created,
        /// named and added, so later calls with the same name return that same instance.
        /// </summary>
        public ConfigElement AddOrGet(string name)
        {
            var conf = (ConfigElement)BaseGet(name);
            if (conf == null)
            {
                conf = (ConfigElement)CreateNewElement();
                conf.Name = name;
                this.BaseAdd(conf);
            }
            return conf;
        }
    }
}
