namespace UConnector.Framework
{
    /// <summary>
    /// A part of an operation that a step holds: a receiver, transformer, decision or sender.
    /// </summary>
    public interface ICog
    {
    }
}
