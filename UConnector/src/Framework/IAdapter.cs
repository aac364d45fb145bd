namespace UConnector.Framework
{
    /// <summary>
    /// Receives and sends the same type, e.g. a file transfer.
    /// </summary>
    public interface IAdapter<T> : IReceiver<T>, ISender<T>
    {
    }
}
