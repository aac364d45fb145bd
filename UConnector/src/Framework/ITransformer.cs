/*
 * A cog that turns an input of type TIn into a TOut.
 */
using UConnector.Attributes;

namespace UConnector.Framework
{
    [InOut]
    public interface ITransformer<in TIn, out TOut> : ITransformer
    {
        TOut Execute(TIn input);
    }

    public interface ITransformer : ICog
    {
    }
}
