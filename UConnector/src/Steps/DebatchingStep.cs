using UConnector.Attributes;
using UConnector.Framework;

namespace UConnector.Steps
{
    [InternalStep]
    /// <summary>
    /// In charge of dispersing the work of a step over several threads.
    /// </summary>
    /// <typeparam name="TBatchingType">The type of the items which will be get the parallel treatment</typeparam>
    internal class DebatchingStep<TBatchingType> : TransformStep<PassThroughTransformer<TBatchingType>>
    {
        public DebatchingStep()
        {
        }

        public DebatchingStep(IStep step)
        {
            NextStep = step;
        }
    }
}
