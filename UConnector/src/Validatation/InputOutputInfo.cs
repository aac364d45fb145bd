using System;

namespace UConnector.Validatation
{
    /// <summary>
    /// The type a cog takes in and the type it gives out; null where it has none.
    /// </summary>
    public class InputOutputInfo
    {
        public InputOutputInfo(Type @in, Type @out)
        {
            In = @in;
            Out = @out;
        }

        public Type In { get; private set; }

        public Type Out { get; private set; }
    }
}
