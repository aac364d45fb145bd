/*
 * Holds option elements keyed by name and written as option child elements, and lets callers fetch
 * an option by name or create and append it when it is absent.
 */
using System.Configuration;
using System.ServiceModel.Configuration;

namespace UConnector.Config.Configuration
{
    public class OptionElementCollection : ConfigurationElementCollection
    {

        protected override string ElementName
        {
            get { return "option"; }
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // With BasicMap the entries appear directly as option elements, without add,
                // remove or clear directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new OptionElement();
        }


        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((OptionElement)element).Name;
        }



        /// <summary>
        /// Looks up by name first, so a second call with the same name returns the existing element
        /// and ignores isUsed; a new element only has IsUsed written when false, since the default
        /// is already true.
        /// </summary>
        public OptionElement AddOrGet(string name, bool isUsed)
        {
            OptionElement optionElement =(OptionElement) base.BaseGet(name);
            
            if (optionElement == null)
            {
                optionElement =(OptionElement) this.CreateNewElement();
                optionElement.Name = name;
                if (!isUsed)
                {
                    optionElement.IsUsed = false;
                }
                base.BaseAdd(optionElement);
            }

            return optionElement;
        }
    }
}
