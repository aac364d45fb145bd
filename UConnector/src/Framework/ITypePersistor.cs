/*
 * Contract for persisting an object into a given directory path.
 */
namespace UConnector.Framework
{
    public interface ITypePersistor
    {
        void Persist(object obj, string directoryPath);
    }
}
