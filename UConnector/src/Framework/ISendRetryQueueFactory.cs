/*
 * Factory contract whose single Create method returns an ISendRetryQueue.
 */
namespace UConnector.Framework
{
    public interface ISendRetryQueueFactory
    {
        ISendRetryQueue Create();
    }
}
