/*
 * ConfigurationExceptionInfo records one required property that has no value: its class,
 * configuration name, property name and type. ConnectorConfigurationException gathers these
 * entries and rebuilds its Message from them on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UConnector.Config.Exceptions
{
    public class ConfigurationExceptionInfo
    {
        public ConfigurationExceptionInfo(Type @class, string name, Type propertyType, string propertyName)
        {
            Class = @class;
            PropertyName = propertyName;
            PropertyType = propertyType;
            ConfName = name;
        }

        public Type Class { get; set; }
        public string PropertyName { get; set; }
        public Type PropertyType { get; set; }
        public string ConfName { get; set; }
    }

    public class ConnectorConfigurationException : Exception
    {
        public ConnectorConfigurationException(List<ConfigurationExceptionInfo> list)
        {
            List = list;
        }

        public List<ConfigurationExceptionInfo> List { get; set; }

        public override string Message
        {
            get
            {
                if (List == null)
                {
                    return "";
                }
                // Builds one line per entry, e.g. "Class: 'A.Reader' with conf name 'r', Property:
                // 'Size' of type 'Int32' is required."; a null Class or PropertyType makes this
                // throw.
                return string.Join(Environment.NewLine, List.Select(x => 
                    $"Class: '{x.Class.FullName}' with conf name '{x.ConfName}', " +
                    $"Property: '{x.PropertyName}' of type '{x.PropertyType.Name}' is required.").ToArray());
            }
        }
    }
}
