/*
 * Converts configuration values between Type objects and a "FullName, AssemblyName" string, the
 * form Type.GetType accepts. ConvertTo leaves out version, culture and key; ConvertFrom resolves
 * the string back to a Type and throws if it can't.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;

namespace UConnector.Config.Configuration.Converters
{
    public sealed class SimpleTypeNameConverter : ConfigurationConverterBase
    {
        public override object ConvertTo(ITypeDescriptorContext ctx, CultureInfo ci, object value, Type type)
        {
            if (value == null)
            {
                throw new NullReferenceException("value cannot be null");
            }

            // A value that is not a Type throws InvalidCastException here.
            var castedValue = (Type)value;
            // For example, typeof(System.Text.StringBuilder) becomes "System.Text.StringBuilder,
            // mscorlib".
            return string.Format("{0}, {1}", castedValue.FullName, castedValue.Assembly.GetName().Name);
        }

        public override object ConvertFrom(ITypeDescriptorContext ctx, CultureInfo ci, object data)
        {
            if (data == null)
            {
                throw new NullReferenceException("data cannot be null");
            }

            // A name without an assembly part is searched only in the calling assembly and
            // mscorlib.
            var type = Type.GetType(data.ToString());
            if (type == null)
            {
                throw new Exception($"Could not convert: '{data}' to a type.");
            }

            return type;
        }
    }
}
