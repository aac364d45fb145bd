/*
 * Defines the builder state that the step-adding extensions (Transform, Decision, Send,
 * Debatch<T>) extend. It keeps no state of its own and passes either a first step or an existing
 * builder on to the OperationBuilder base.
 */
using UConnector.Config;
using UConnector.Steps;

namespace UConnector.Api.V1
{
    /// <summary>
    /// This state is used when you are in the middle of building an Operation.
    /// This is the starting point of building an Operation. There is no technical state after this one.
    /// Why? Because starting an Operation with <see cref="IExceptionNotifier"/>, <see cref="IRetryStrategy"/> or <see cref="ISender"/> 
    /// does not make sense. You need at least a <see cref="IReceiver"/> or you need something in the code that triggers
    /// the Operation.
    /// </summary>
    public class OperationBuilderBuildingState : OperationBuilder
    {
        internal OperationBuilderBuildingState(IStep firstStep) : base(firstStep)
        {
        }

        internal OperationBuilderBuildingState(OperationBuilder builder) : base(builder) { }
    }
}
