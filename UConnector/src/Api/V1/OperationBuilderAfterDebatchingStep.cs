/*
 * Builder state returned by Debatch, which keeps the building-state extensions and Batch
 * available.
 */
using UConnector.Config;

namespace UConnector.Api.V1
{
    public class OperationBuilderAfterDebatchingStep : OperationBuilderBuildingState
    {
        internal OperationBuilderAfterDebatchingStep(OperationBuilder builder) : base(builder)
        {
        }
    }
}
