/*
 * Identity transformer whose Execute returns its input unchanged; batching and debatching steps
 * build on it.
 */
namespace UConnector.Framework
{
    internal class PassThroughTransformer<T> : ITransformer<T, T>
    {
        #region ITransformer<T,T> Members

        public T Execute(T input)
        {
            return input;
        }

        #endregion
    }
}
