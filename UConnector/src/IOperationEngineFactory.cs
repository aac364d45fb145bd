/*
 * Factory contract whose single Create method returns an IOperationEngine.
 */
namespace UConnector
{
    public interface IOperationEngineFactory
    {
        IOperationEngine Create();
    }
}
