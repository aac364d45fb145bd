/*
 * Contract with a single method that persists an object passed in untyped.
 */
namespace UConnector.Framework
{
    public interface IReceiverDataPersistor
    {
        void Persist(object data);
    }
}
