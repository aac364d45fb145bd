/*
 * Configuration section describing one operation: its name, an enabled flag, its type and its
 * configuration and schedule collections. GetConfiguration turns the confs into a dictionary of
 * option lists. AddMissingConfigurationOptions goes the other way: it asks the operation what it
 * can configure and adds entries for any conf names not yet present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using UConnector.Config.Configuration.Converters;
using UConnector.Config.Extensions;

namespace UConnector.Config.Configuration
{
    public class OperationSection : ConfigurationSection
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        /// <summary>
        /// The type attribute's text is turned into a Type by SimpleTypeNameConverter.
        /// </summary>
        [ConfigurationProperty("type", IsRequired = true)]
        [TypeConverter(typeof(SimpleTypeNameConverter))]
        public Type Type
        {
            get { return (Type)this["type"]; }
            set { this["type"] = value; }
        }

        [ConfigurationProperty("confs")]
        public ConfigElementCollection Configs
        {
            get { return (ConfigElementCollection)this["confs"]; }
            set { this["confs"] = value; }
        }

        [ConfigurationProperty("cronSchedules")]
        public CronScheduleElementCollection CronSchedules
        {
            get { return (CronScheduleElementCollection)this["cronSchedules"]; }
            set { this["cronSchedules"] = value; }
        }

        /// <summary>
        /// Plain property, not a configuration attribute, so it is never read from or written to
        /// the config file.
        /// </summary>
        public FileInfo Path { get; set; }

        /// <summary>
        /// Builds a map from each conf name to its options. Only options whose IsUsed is true are
        /// included, each marked Required.Notset. A conf whose options are all unused still
        /// appears, with an empty list.
        /// </summary>
        public Dictionary<string, List<Option>> GetConfiguration()
        {
            var dict = new Dictionary<string, List<Option>>();
            foreach (ConfigElement config in Configs)
            {
                var list = new List<Option>();
                foreach (OptionElement option in config.Options)
                {
                    if (option.IsUsed)
                    {
                        list.Add(new Option(option.Name, option.Value, Required.Notset));
                    }
                }
                dict.Add(config.Name, list);
            }
            return dict;
        }

        /// <summary>
        /// For each configurable the operation reports, Configs.AddOrGet reuses the existing conf
        /// or adds a new one. Each reported option is then passed to the options collection's
        /// AddOrGet with false.
        /// </summary>
        public void AddMissingConfigurationOptions(IOperation operation)
        {
            IEnumerable<IConfigurable> list = operation.GetConfiguration();
            foreach (var item in list)
            {
                var configElement = Configs.AddOrGet(item.Name);
                foreach (var option in item.GetConfiguableOptions())
                {
                    configElement.Options.AddOrGet(option.Name, false);
                }
            }
        }
    }
}
