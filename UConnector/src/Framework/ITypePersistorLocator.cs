/*
 * Looks up the ITypePersistor to use for a given runtime Type.
 */
using System;

namespace UConnector.Framework
{
    public interface ITypePersistorLocator
    {
        ITypePersistor LocateTypePersistor(Type type);
    }
}
