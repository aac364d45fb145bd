namespace UConnector.Framework
{
    /// <summary>
    /// A part of an operation that a step holds: a receiver, transformer, decision or sender.
    /// </summary>
    public interface ICog
    {
    }

    public interface IReceiver : ICog
    {
    }

    public interface ISender : ICog
    {
    }

    public interface ITransformer : ICog
    {
    }

    public interface IDecision : ICog
    {
    }

    /// <summary>
    /// Receives and sends the same type, e.g. a file transfer.
    /// </summary>
    public interface IAdapter<T> : IReceiver<T>, ISender<T>
    {
    }
}
