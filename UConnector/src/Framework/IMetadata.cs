/*
 * Exposes a readable and replaceable string-keyed dictionary of metadata values.
 */
using System.Collections.Generic;

namespace UConnector.Framework
{
    public interface IMetadata
    {
        IDictionary<string, object> Meta { get; set; }
    }
}
