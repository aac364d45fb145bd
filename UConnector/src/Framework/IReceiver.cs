using UConnector.Attributes;

namespace UConnector.Framework
{
    [Out]
    public interface IReceiver<out T> : IReceiver
    {
        /// <summary>
        /// Main method for the receiver
        /// </summary>
        /// <returns>May not return null! Use Unit (Static.Unit)</returns>
        T Receive();
    }

    public interface IReceiver : ICog
    {
    }
}
