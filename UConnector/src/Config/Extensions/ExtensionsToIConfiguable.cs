/*
 * Uses reflection over an IConfigurable's public read-write instance properties, except Name and
 * Description, to set them from Option objects, read them back as Options, and check that
 * properties marked Required are not null. GetConfiguablePropertyInfos supplies the property list
 * that both Validate and GetConfiguableOptions walk, so both see the same set of properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UConnector.Framework;
using UConnector.Config.Exceptions;

namespace UConnector.Config.Extensions
{
    public static class ExtensionsToIConfiguable
    {
        /// <summary>
        /// Properties with these names are left out of configuration even when they are read-write;
        /// the comparison is case-sensitive.
        /// </summary>
        static readonly string[] BannedNames = { "Name", "Description" };

        /// <summary>
        /// Finds the property by name ignoring case, so an option named "timeout" sets a property
        /// Timeout. Enums are parsed from the value's text, also ignoring case, and other types go
        /// through Convert.ChangeType, which throws when the value cannot be converted.
        /// </summary>
        public static void SetOption(this IConfigurable input, Option option)
        {
            var type = input.GetType();
            var property = type.GetProperty(option.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

            // A missing property raises a general Exception naming both the option and the target
            // type.
            if (property == null) throw new Exception(string.Format("Could not find property: {0} on {1}", option.Name, input.GetType().FullName));

            if (property.PropertyType.IsEnum)
            {
                property.SetValue(input, Enum.Parse(property.PropertyType, option.Value.ToString(), true), null);
                return;
            }

            var newValue = Convert.ChangeType(option.Value, property.PropertyType);
            property.SetValue(input, newValue, null);
        }

        /// <summary>
        /// Collects every required property whose value is null before throwing, so a single
        /// ConnectorConfigurationException reports all of them together; the method returns true
        /// when none are missing and otherwise throws rather than returning false.
        /// </summary>
        public static bool Validate(this IConfigurable input)
        {

            List<ConfigurationExceptionInfo> errors = new List<ConfigurationExceptionInfo>();

            foreach (var propInfo in input.GetConfiguablePropertyInfos())
            {
                var requiredAttributes = propInfo.GetCustomAttributes(typeof(RequiredAttribute), true);
                if (requiredAttributes.Length > 0)
                {

                    var value = propInfo.GetValue(input, null);
                    // Only null counts as missing, so a value-type property such as an int holding
                    // 0 always passes.
                    if (value == null)
                    {
                        errors.Add(new ConfigurationExceptionInfo(input.GetType(),
                            input.Name, propInfo.PropertyType,
                                        propInfo.Name));
                    }
                }
            }

            if (errors.Count > 0)
            {
                throw new ConnectorConfigurationException(errors);
            }

            return true;
        }

        public static IEnumerable<PropertyInfo> GetConfiguablePropertyInfos(this IConfigurable input)
        {
            var propInfos = input.GetType().GetProperties(BindingFlags.Public|BindingFlags.Instance);
            List<PropertyInfo> configPropInfos = new List<PropertyInfo>();
            foreach (var item in propInfos)
            {
                // GetGetMethod and GetSetMethod without arguments return only public accessors, so
                // a property with a private setter is skipped.
                if (item.GetGetMethod() != null && item.GetSetMethod() != null)
                {
                    if (!BannedNames.Contains(item.Name))
                    {
                        configPropInfos.Add(item);
                    }
                }
            }
            return configPropInfos;
        }

        /// <summary>
        /// Builds one Option per configurable property, holding its current value and whether it
        /// carries RequiredAttribute.
        /// </summary>
        public static IEnumerable<Option> GetConfiguableOptions(this IConfigurable input)
        {
            List<Option> options = new List<Option>();

 
            foreach (var item in input.GetConfiguablePropertyInfos())
            {

                var value = item.GetValue(input, null);


                var requiredAttributes = item.GetCustomAttributes(typeof(RequiredAttribute), true).Length;
                Required required = (requiredAttributes > 0) ? Required.Yes : Required.No;

               

                Option option = new Option(item.Name, value, required);
                options.Add(option);

            }

            return options;
        }
    }
}
