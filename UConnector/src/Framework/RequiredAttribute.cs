/*
 * Marker attribute with no members or stored data.
 */
using System;

namespace UConnector.Framework
{
    public class RequiredAttribute : Attribute
    {

        public RequiredAttribute()
        {
        }
    }
}
