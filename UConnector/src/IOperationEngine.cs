/*
 * Engine contract that executes an operation and takes a send retry queue through its inherited
 * setter.
 */
using UConnector.Framework;

namespace UConnector
{
    public interface IOperationEngine : IHaveSendRetryQueue
    {
        void Execute(IOperation operation);
    }
}
