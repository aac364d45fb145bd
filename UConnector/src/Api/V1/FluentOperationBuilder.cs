/*
 * Starts operation chains. Receive<TReceiver> creates the receiver and wraps it in a ReceiveStep
 * as the first step. It then appends a DataPersistorStep typed to the receiver's output and
 * returns a state typed to TReceiver, so WithOption reaches the receiver. CreateSubOperation
 * instead starts with no first step.
 */
using System;
using System.Linq;
using UConnector.Attributes;
using UConnector.Config;
using UConnector.Extensions;
using UConnector.Framework;
using UConnector.Steps;
using UConnector.Validatation;

namespace UConnector.Api.V1
{
    public class FluentOperationBuilder
    {
        internal static OperationBuilderAfterStandardStep CreateSubOperation()
        {
            return new OperationBuilderAfterStandardStep((IStep)null);
        }

        /// <summary>
        /// This is also the starting point of an <see cref="InternalOperation"/>.
        /// </summary>
        public static OperationBuilderAfterStandardStep<TReceiver> Receive<TReceiver>()
            where TReceiver : class, IReceiver, new()
        {
            TReceiver receiver = new TReceiver();

            ReceiveStep step = new ReceiveStep(receiver);

            var opBuilder = new OperationBuilderAfterStandardStep(step);

            // The persistor always comes straight after the receive step, before any step the user
            // adds.
            opBuilder.Set(CreateDataPersistorStep(step));
            return new OperationBuilderAfterStandardStep<TReceiver>(opBuilder);
        }

        private static IStep CreateDataPersistorStep(ReceiveStep step)
        {
            // First throws if the receiver reports no input/output pair; for example, Out string
            // gives DataPersistorStep<string>.
            InputOutputInfo info = step.GetCog().GetInputOutputInfo().First();
            Type stepType = typeof(DataPersistorStep<>);
            Type genericStepType = stepType.MakeGenericType(info.Out);
            return (IStep)Activator.CreateInstance(genericStepType);
        }
    }
}
