/*
 * Lets a send retry queue be injected through a write-only property.
 */
namespace UConnector.Framework
{
    public interface IHaveSendRetryQueue
    {
        ISendRetryQueue SendRetryQueue { set; }
    }
}
