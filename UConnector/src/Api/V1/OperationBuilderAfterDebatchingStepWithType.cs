/*
 * Debatching state typed to the transformer added by Debatch<T>, so typed WithOption and
 * WithConfiguration calls can follow.
 */
using UConnector.Config;

namespace UConnector.Api.V1
{
    public class OperationBuilderAfterDebatchingStepWithType<TPrevStep> : OperationBuilderAfterDebatchingStep
        where TPrevStep : class
    {
        internal OperationBuilderAfterDebatchingStepWithType(OperationBuilder builder) : base(builder)
        {
        }
    }
}
