/*
 * Transform step that passes items through unchanged and carries a batch size, which defaults to
 * int.MaxValue.
 */
using UConnector.Framework;

namespace UConnector.Steps
{
    internal sealed class BatchingStep<TBatchingType> : TransformStep<PassThroughTransformer<TBatchingType>>
    {
        public BatchingStep(int size = int.MaxValue)
        {
            Size = size;
        }
        
        public int Size { get; set; }
    }
}
