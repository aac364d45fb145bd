/*
 * Maps one option entry in a .NET configuration section to typed properties, each read and written
 * through the base element's indexer by attribute name, with the required name attribute serving
 * as the key.
 */
using System.Configuration;
using System.ServiceModel.Configuration;

namespace UConnector.Config.Configuration
{
    public class OptionElement : ConfigurationElement
    {


        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("value")]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }

        /// <summary>
        /// When the isUsed attribute is omitted the getter returns true, so an option counts as
        /// used unless it is marked otherwise.
        /// </summary>
        [ConfigurationProperty("isUsed", DefaultValue=true)]
        public bool IsUsed
        {
            get { return (bool)this["isUsed"]; }
            set { this["isUsed"] = value; }
        }

        [ConfigurationProperty("xml")]
        public XmlElementElement Xml
        {
            get { return (XmlElementElement)this["xml"]; }
            set { this["xml"] = value; }
        }
    }
}
