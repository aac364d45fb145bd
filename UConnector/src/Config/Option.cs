/*
 * Carries one configuration setting as a name, an untyped value and a Required flag; SetOption
 * converts the value to the target property's type when it applies it.
 */
using System;

namespace UConnector.Config
{
    public class Option 
    {
        public Option() { }

        public Option(string name, object value, Required required)
        {
            Name = name;
            Value = value;
            Required = required;
        }

        public Required Required { get; set; }
        
        public string Name { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            return string.Format("Type: {0}, Value: {1}, Required: {2}", Name,
                Value, Required);
        }
    }
}
