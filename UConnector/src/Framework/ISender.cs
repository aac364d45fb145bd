/*
 * A cog that takes data of type T and returns nothing.
 */
using UConnector.Attributes;

namespace UConnector.Framework
{
    [InOut]
    public interface ISender<T> : ISender
    {
        void Send(T input);
    }

    public interface ISender : ICog
    {
    }
}
