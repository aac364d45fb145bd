/*
 * Fluent extension methods that append steps to an OperationBuilder and return a new state object
 * wrapping the same builder, so the return type decides which calls may come next. Step methods
 * call Set to append steps, and generic step types are closed at run time over the Out type the
 * previous cog reports through GetInputOutputInfo. WithOption and WithConfiguration reach back to
 * the last external step's cog, the retry strategy or the exception notifier and change it in
 * place. Send adds three steps, WithRetryStrategy here extends only the after-send state, and
 * ToOperation ends the chain.
 */
using System;
using System.Linq;
using UConnector.Attributes;
using UConnector.Config;
using UConnector.Config.Extensions;
using UConnector.Extensions;
using UConnector.Framework;
using UConnector.Steps;
using UConnector.Validatation;

namespace UConnector.Api.V1
{
    public static class ExtensionsToOperationBuilder
    {
        /// <summary>
        /// Runs the action on the cog of the last external step, e.g. .WithOption(x =&gt; x.Size =
        /// 10); the cog must be a TPrevStep, or the thrown exception names both types.
        /// </summary>
        public static OperationBuilderAfterStandardStep<TPrevStep> WithOption<TPrevStep>(this OperationBuilderAfterStandardStep<TPrevStep> @this, Action<TPrevStep> action)
            where TPrevStep : class
        {
            WithOptionInternal<TPrevStep>(@this.GetLastExternalStep().GetCog(), action);
            return @this;
        }

        /// <summary>
        /// Untyped form: stores an Option with this property name and value, marked Required.No, on
        /// the last external step's cog, which must implement IConfigurable.
        /// </summary>
        public static OperationBuilderAfterStandardStep WithOption(this OperationBuilderAfterStandardStep @this, string propertyName, object value)
        {
            WithOptionInternal(@this.GetLastExternalStep().GetCog(), propertyName, value);
            return @this;
        }

        /// <summary>
        /// Typed options on the state returned by Debatch&lt;T&gt;; the cast check still applies to
        /// the last external step's cog.
        /// </summary>
        public static OperationBuilderAfterDebatchingStepWithType<TPrevStep> WithOption<TPrevStep>(this OperationBuilderAfterDebatchingStepWithType<TPrevStep> @this, Action<TPrevStep> action)
            where TPrevStep : class
        {
            WithOptionInternal<TPrevStep>(@this.GetLastExternalStep().GetCog(), action);
            return @this;
        }

        /// <summary>
        /// Typed options after Send&lt;TSender&gt;; the cog found must be a TSender, or the call
        /// throws.
        /// </summary>
        public static OperationBuilderAfterSendStep<TPrevStep> WithOption<TPrevStep>(this OperationBuilderAfterSendStep<TPrevStep> @this, Action<TPrevStep> action)
            where TPrevStep : class
        {
            WithOptionInternal<TPrevStep>(@this.GetLastExternalStep().GetCog(), action);
            return @this;
        }

        /// <summary>
        /// Untyped option on the last external step of the after-send state.
        /// </summary>
        public static OperationBuilderAfterSendStep WithOption(this OperationBuilderAfterSendStep @this, string propertyName, object value)
        {
            WithOptionInternal(@this.GetLastExternalStep().GetCog(), propertyName, value);
            return @this;
        }

        /// <summary>
        /// Targets the builder's RetryStrategy instead of a step, so it fails with
        /// ArgumentNullException if the strategy was set to null.
        /// </summary>
        public static OperationBuilderAfterRetryStrategy<TRetryStrategy> WithOption<TRetryStrategy>(this OperationBuilderAfterRetryStrategy<TRetryStrategy> @this, Action<TRetryStrategy> action)
            where TRetryStrategy : class
        {
            WithOptionInternal<TRetryStrategy>(@this.RetryStrategy, action);
            return @this;
        }

        /// <summary>
        /// Untyped option on the retry strategy, which must implement IConfigurable.
        /// </summary>
        public static OperationBuilderAfterRetryStrategy WithOption(this OperationBuilderAfterRetryStrategy @this, string propertyName, object value)
        {
            WithOptionInternal(@this.RetryStrategy, propertyName, value);
            return @this;
        }

        /// <summary>
        /// Typed options on the builder's ExceptionNotifier, which must be a TExceptionNotifier.
        /// </summary>
        public static OperationBuilderDoneState<TExceptionNotifier> WithOption<TExceptionNotifier>(this OperationBuilderDoneState<TExceptionNotifier> @this, Action<TExceptionNotifier> action)
            where TExceptionNotifier : class
        {
            WithOptionInternal<TExceptionNotifier>(@this.ExceptionNotifier, action);
            return @this;
        }

        /// <summary>
        /// Untyped option on the exception notifier.
        /// </summary>
        public static OperationBuilderDoneState WithOption(this OperationBuilderDoneState @this, string propertyName, object value)
        {
            WithOptionInternal(@this.ExceptionNotifier, propertyName, value);
            return @this;
        }

        /// <summary>
        /// Can be used to add parameters to a configurable object. 
        /// Only the object that inherits this marker interface <see cref="IConfigurable"/> is allowed to contain
        /// configuration options.
        /// The Key represents the class's property you want to set, and the value is then set to that property.
        /// </summary>
        private static void WithOptionInternal<T>(object maybeT, Action<T> action)
            where T : class
        {
            // Rejects a missing target, e.g. a retry strategy or notifier that was passed in as
            // null.
            if (maybeT == null)
            {
                throw new ArgumentNullException(nameof(maybeT));
            }

            // A soft cast, so a mismatch reports the expected and actual type names instead of an
            // InvalidCastException.
            var t = maybeT as T;
            if (t == null)
            {
                throw new Exception($"Expected type: '{typeof(T).FullName}' but got: '{maybeT.GetType().FullName}'.");
            }
            // The action changes the object in place; a null action throws NullReferenceException
            // here.
            action.Invoke(t);
        }

        /// <summary>
        /// Wraps the name and value in an Option marked Required.No and passes it to SetOption; how
        /// the name maps to a property is up to that IConfigurable.
        /// </summary>
        private static void WithOptionInternal(object maybeConfigurable, string propertyName, object value)
        {
            if (maybeConfigurable == null)
            {
                throw new ArgumentNullException(nameof(maybeConfigurable));
            }

            var configurable = maybeConfigurable as IConfigurable;
            if (configurable == null)
            {
                throw new InvalidOperationException($"This object does not allow options. {maybeConfigurable.GetType().FullName} does not implement {typeof(IConfigurable).FullName}");
            }

            var option = new Option(propertyName, value, Required.No);
            configurable.SetOption(option);
        }

        /// <summary>
        /// Can be used to rename the name or write a description to a build object.
        /// </summary>
        /// <param name="name">Sets the name of the <see cref="IConfigurable"/>.</param>
        /// <param name="description">Sets the description of the <see cref="IConfigurable"/>.</param>
        public static OperationBuilderAfterStandardStep<TPrevStep> WithConfiguration<TPrevStep>(this OperationBuilderAfterStandardStep<TPrevStep> @this, string name, string description = "")
            where TPrevStep : class
        {
            // Sets Name and Description on the last external step's cog; description defaults to
            // an empty string, so leaving it out overwrites an earlier description.
            WithConfiguration<TPrevStep>(@this.GetLastExternalStep().GetCog(), name, description);
            return @this;
        }

        public static OperationBuilderAfterStandardStep WithConfiguration(this OperationBuilderAfterStandardStep @this, string name, string description = "")
        {
            WithConfiguration(@this.GetLastExternalStep().GetCog(), name, description);
            return @this;
        }

        /// <summary>
        /// The debatching state goes through the non-generic helper; the result is the same, since
        /// only IConfigurable is checked.
        /// </summary>
        public static OperationBuilderAfterDebatchingStepWithType<TPrevStep> WithConfiguration<TPrevStep>(this OperationBuilderAfterDebatchingStepWithType<TPrevStep> @this, string name, string description = "")
            where TPrevStep : class
        {
            WithConfiguration(@this.GetLastExternalStep().GetCog(), name, description);
            return @this;
        }

        public static OperationBuilderAfterSendStep<TPrevStep> WithConfiguration<TPrevStep>(this OperationBuilderAfterSendStep<TPrevStep> @this, string name, string description = "")
            where TPrevStep : class
        {
            WithConfiguration<TPrevStep>(@this.GetLastExternalStep().GetCog(), name, description);
            return @this;
        }

        public static OperationBuilderAfterSendStep WithConfiguration(this OperationBuilderAfterSendStep @this, string name, string description = "")
        {
            WithConfiguration(@this.GetLastExternalStep().GetCog(), name, description);
            return @this;
        }

        /// <summary>
        /// Names the retry strategy itself, which must implement IConfigurable.
        /// </summary>
        public static OperationBuilderAfterRetryStrategy<TRetryStrategy> WithConfiguration<TRetryStrategy>(this OperationBuilderAfterRetryStrategy<TRetryStrategy> @this, string name, string description = "")
            where TRetryStrategy : class
        {
            WithConfiguration<TRetryStrategy>(@this.RetryStrategy, name, description);
            return @this;
        }

        public static OperationBuilderAfterRetryStrategy WithConfiguration(this OperationBuilderAfterRetryStrategy @this, string name, string description = "")
        {
            WithConfiguration(@this.RetryStrategy, name, description);
            return @this;
        }

        /// <summary>
        /// Names the exception notifier, which must implement IConfigurable.
        /// </summary>
        public static OperationBuilderDoneState<TExceptionNotifier> WithConfiguration<TExceptionNotifier>(this OperationBuilderDoneState<TExceptionNotifier> @this, string name, string description = "")
            where TExceptionNotifier : class
        {
            WithConfiguration<TExceptionNotifier>(@this.ExceptionNotifier, name, description);
            return @this;
        }

        public static OperationBuilderDoneState WithConfiguration(this OperationBuilderDoneState @this, string name, string description = "")
        {
            WithConfiguration(@this.ExceptionNotifier, name, description);
            return @this;
        }

        /// <summary>
        /// Checks only for IConfigurable, so this behaves like the non-generic overload below.
        /// </summary>
        private static void WithConfiguration<T>(object maybeT, string name, string description)
            where T : class
        {
            if (maybeT == null)
            {
                throw new ArgumentNullException(nameof(maybeT));
            }

            var configurable = maybeT as IConfigurable;
            if (configurable == null)
            {
                throw new InvalidOperationException($"This object is not configurable. {maybeT.GetType().FullName} does not implement {typeof(IConfigurable).FullName} or inherit: {typeof(Configurable).FullName}");
            }

            // Both values are always assigned, even when they are null or empty.
            configurable.Name = name;
            configurable.Description = description;
        }

        private static void WithConfiguration(object maybeConfigurable, string name, string description)
        {
            if (maybeConfigurable == null)
            {
                throw new ArgumentNullException(nameof(maybeConfigurable));
            }

            var configurable = maybeConfigurable as IConfigurable;
            if (configurable == null)
            {
                throw new InvalidOperationException($"This object is not configurable. {maybeConfigurable.GetType().FullName} does not implement {typeof(IConfigurable).FullName} or inherit: {typeof(Configurable).FullName}");
            }

            configurable.Name = name;
            configurable.Description = description;
        }

        /// <summary>
        /// Add a new <see cref="TransformStep"/>.
        /// You need to pass the class that you want to use as <see cref="TransformStep"/>. For commonly used
        /// <see cref="TransformStep"/>'s you should use the <see cref="ITransformationSet"/> instead.
        /// </summary>
        /// <typeparam name="T">The Class that implements this transform step must be of type <see cref="ITransformer"/>.</typeparam>
        public static OperationBuilderAfterStandardStep<T> Transform<T>(this OperationBuilderBuildingState @this)
            where T : class, ITransformer, new()
        {
            // The transform step joins the chain after whatever step Set added last.
            TransformStep<T> step = new TransformStep<T>();
            @this.Set(step);
            // The typed state wraps the same builder, so WithOption<T> and WithConfiguration<T>
            // can reach this transformer.
            return new OperationBuilderAfterStandardStep<T>(@this);
        }

        /// <summary>
        /// Add a new <see cref="DecisionStep"/>.
        /// </summary>
        /// <typeparam name="TDecisionCog">The Class that implements this decision step must be of type <see cref="IDecision"/>.</typeparam>
        internal static OperationBuilderAfterStandardStep<TDecisionCog> Decision<TDecisionCog, TOperation>(this OperationBuilderBuildingState @this)
            where TDecisionCog : class, IDecision, new()
            where TOperation : InternalOperation
        {
            // The true branch is a whole operation that ObjectFactory builds from TOperation; only
            // its first step is passed on.
            IOperation trueOperation = ObjectFactory.CreateOperation(typeof(TOperation));
            IStep step = trueOperation.FirstStep;
            
            // The branch's first cog must report exactly one input/output pair; zero or two pairs
            // throw before anything is added to this builder.
            var list = step.GetCog().GetInputOutputInfo().ToList();
            if(list.Count != 1)
            {
                throw new Exception($"Cog: '{step.GetCog().GetType().FullName}' can't be used here. It must only return 1 type");
            }
            return @this.Decision<TDecisionCog>(trueOperation);
        }

        /// <summary>
        /// Appends a DecisionStep whose branch target is trueOperation's first step; the returned
        /// state is typed to TDecisionCog for later option calls.
        /// </summary>
        internal static OperationBuilderAfterStandardStep<TDecisionCog> Decision<TDecisionCog>(this OperationBuilderBuildingState @this, IOperation trueOperation)
            where TDecisionCog : class, IDecision, new()
        {
            DecisionStep<TDecisionCog> step = new DecisionStep<TDecisionCog>(trueOperation.FirstStep);
            @this.Set(step);
            return new OperationBuilderAfterStandardStep<TDecisionCog>(@this);
        }

        /// <summary>
        /// <see cref="SendStep"/>.
        /// </summary>
        /// <typeparam name="TSender">The Class that implements this send step must be of type <see cref="ISender"/>.</typeparam>
        public static OperationBuilderAfterSendStep<TSender> Send<TSender>(this OperationBuilderBuildingState @this)
            where TSender : class, ISender, new()
        {
            // Creates a new sender for each built operation through its parameterless constructor.
            var sender = new TSender();
            var sendStep = new SendStep(sender);

            // Appends three steps in this order: AddToSendQueueStep, the SendStep, then
            // RemoveFromSendQueueStep. Both queue steps are closed over the sender's output type,
            // so the last step appended is the remove step, not the sender.
            @this.Set(CreateAddToSendRetryQueueStep(sendStep));
            @this.Set(sendStep);
            @this.Set(CreateRemoveFromSendRetryQueueStep(sendStep));

            return new OperationBuilderAfterSendStep<TSender>(@this);
        }

        /// <summary>
        /// <see cref="ISender"/>.
        /// </summary>
        public static OperationBuilderAfterSendStep Send(this OperationBuilderBuildingState @this, ISender sender)
        {
            // Uses the same three-step bracket as Send<TSender>, but with a sender the caller
            // created.
            var sendStep = new SendStep(sender);

            @this.Set(CreateAddToSendRetryQueueStep(sendStep));
            @this.Set(sendStep);
            @this.Set(CreateRemoveFromSendRetryQueueStep(sendStep));

            return new OperationBuilderAfterSendStep(@this);
        }

        /// <summary>
        /// Closes AddToSendQueueStep&lt;&gt; over the Out type of the sender cog's first
        /// input/output pair, e.g. Out string gives AddToSendQueueStep&lt;string&gt;. First throws
        /// if the cog reports no pair, and Activator needs a public parameterless constructor.
        /// </summary>
        private static IStep CreateAddToSendRetryQueueStep(SendStep step)
        {
            InputOutputInfo info = step.GetCog().GetInputOutputInfo().First();
            Type stepType = typeof(AddToSendQueueStep<>);
            Type genericStepType = stepType.MakeGenericType(info.Out);
            return (IStep)Activator.CreateInstance(genericStepType);
        }

        /// <summary>
        /// Mirrors the add step with RemoveFromSendQueueStep&lt;&gt;, so both queue steps share one
        /// item type.
        /// </summary>
        private static IStep CreateRemoveFromSendRetryQueueStep(SendStep step)
        {
            InputOutputInfo info = step.GetCog().GetInputOutputInfo().First();
            Type stepType = typeof(RemoveFromSendQueueStep<>);
            Type genericStepType = stepType.MakeGenericType(info.Out);
            return (IStep)Activator.CreateInstance(genericStepType);
        }

        /// <summary>
        /// Add a new debatching step.<see cref="IDebatchingStep"/> You can use this step public after sending the message. 
        /// Semantically it might still make sense to debatch it once again e.g. when you want to do it once the message has been sent.
        /// </summary>
        public static OperationBuilderAfterDebatchingStep Debatch(this OperationBuilderAfterStandardStep @this)
        {
            // Appends a DebatchingStep typed to the previous step's output and wraps the same
            // builder in the debatching state.
            return new OperationBuilderAfterDebatchingStep(@this.InternalDebatch());
        }

        /// <summary>
        /// Add a new debatching step.<see cref="IDebatchingStep"/> You can use this step public after sending the message. 
        /// Semantically it might still make sense to debatch it once again e.g. when you want to do it once the message has been sent.
        /// </summary>
        public static OperationBuilderAfterDebatchingStep Debatch(this OperationBuilderAfterBatchingStep @this)
        {
            // Allowed directly after Batch, so the batching step's own output type closes the
            // DebatchingStep.
            return new OperationBuilderAfterDebatchingStep(@this.InternalDebatch());
        }

        /// <summary>
        /// <see cref="DebatchingStep"/>
        /// </summary>
        /// <typeparam name="T">A type that implements <see cref="ITransformer"/>.</typeparam>
        public static OperationBuilderAfterDebatchingStepWithType<T> Debatch<T>(this OperationBuilderBuildingState @this)
            where T : class, ITransformer, new()
        {
            // The transformer is appended first, so InternalDebatch reads T's output type when it
            // closes the debatching step.
            TransformStep<T> step = new TransformStep<T>();
            @this.Set(step);
            return new OperationBuilderAfterDebatchingStepWithType<T>(@this.InternalDebatch());
        }

        internal static OperationBuilder InternalDebatch(this OperationBuilder @this)
        {
            // LastStep is null for a builder that has no step yet, so debatching cannot open a
            // chain.
            if (@this.LastStep == null) { throw new NullReferenceException("Debatching cannot be the first step in an Operation."); }
            // Single needs exactly one input/output pair on the last cog; zero or several throw
            // InvalidOperationException.
            var info = @this.LastStep.GetCog().GetInputOutputInfo().Single();
            Type stepType = typeof(DebatchingStep<>);
            // The output type itself becomes the generic argument, e.g. Out IEnumerable<Order>
            // gives DebatchingStep<IEnumerable<Order>>.
            Type genericStepType = stepType.MakeGenericType(info.Out);
            var instance = (IStep)Activator.CreateInstance(genericStepType);
            @this.Set(instance);
            return @this;
        }

        /// <summary>
        /// <see cref="IDebatchingStep"/>
        /// </summary>
        /// <param name="size">The size of how big a <see cref="List{T}"/> can be before its sent to the next step. It can be between 0 and MAXINT or MAXINT.</param>
        public static OperationBuilderAfterBatchingStep Batch(this OperationBuilderAfterStandardStep @this, int size = int.MaxValue)
        {
            // The size, int.MaxValue by default, is passed on unchanged to BatchingStep.
            return new OperationBuilderAfterBatchingStep(@this.InternalBatch(size));
        }

        /// <summary>
        /// <see cref="IDebatchingStep"/>
        /// </summary>
        /// <param name="size">The size of how big a <see cref="List{T}"/> can be before its sent to the next step. It can be between 0 and MAXINT or MAXINT.</param>
        public static OperationBuilderAfterBatchingStep Batch(this OperationBuilderAfterDebatchingStep @this, int size = int.MaxValue)
        {
            // Batching can also follow a debatching step, regrouping the items it produced.
            return new OperationBuilderAfterBatchingStep(@this.InternalBatch(size));
        }

        internal static OperationBuilder InternalBatch(this OperationBuilder @this, int size = int.MaxValue)
        {
            // Batching needs a preceding step whose output type it can group.
            if (@this.LastStep == null) { throw new NullReferenceException("Batching cannot be the first step in an Operation."); }

            var info = @this.LastStep.GetCog().GetInputOutputInfo().Single();
            Type stepType = typeof(BatchingStep<>);
            Type genericStepType = stepType.MakeGenericType(info.Out);
            // Activator matches the boxed size to a BatchingStep constructor that takes one int,
            // e.g. size 50 with Out Order builds BatchingStep<Order>(50); with no such constructor
            // it throws MissingMethodException.
            var instance = (IStep)Activator.CreateInstance(genericStepType, size);
            @this.Set(instance);
            return @this;
        }

        /// <summary>
        /// Sets a specified <see cref="IExceptionNotifier"/>. Typically the last thing in the option builder. But you can continue.
        /// </summary>
        public static OperationBuilderDoneState<TExceptionNotifier> WithExceptionNotifier<TExceptionNotifier>(this OperationBuilderAfterSendStep @this)
            where TExceptionNotifier : class, IExceptionNotifier, new()
        {
            // Creates the notifier through its parameterless constructor and stores it on the
            // builder, replacing any earlier one.
            return new OperationBuilderDoneState<TExceptionNotifier>(@this.ExceptionsNotifierInternal<TExceptionNotifier>());
        }

        /// <summary>
        /// Stores the given notifier as is; a null is accepted here and rejected only later, by
        /// WithOption or WithConfiguration.
        /// </summary>
        public static OperationBuilderDoneState WithExceptionNotifier(this OperationBuilderAfterSendStep @this, IExceptionNotifier exceptionNotifier)
        {

            return new OperationBuilderDoneState(@this.ExceptionsNotifierInternal(exceptionNotifier));
        }

        /// <summary>
        /// The same, after a retry strategy has been set.
        /// </summary>
        public static OperationBuilderDoneState<TExceptionNotifier> WithExceptionNotifier<TExceptionNotifier>(this OperationBuilderAfterRetryStrategy @this)
            where TExceptionNotifier : class, IExceptionNotifier, new()
        {
            return new OperationBuilderDoneState<TExceptionNotifier>(@this.ExceptionsNotifierInternal<TExceptionNotifier>());
        }

        public static OperationBuilderDoneState WithExceptionNotifier(this OperationBuilderAfterRetryStrategy @this, IExceptionNotifier exceptionNotifier)
        {
            return new OperationBuilderDoneState(@this.ExceptionsNotifierInternal(exceptionNotifier));
        }

        /// <summary>
        /// Both internal helpers assign ExceptionNotifier and return the same builder instance for
        /// wrapping.
        /// </summary>
        internal static OperationBuilder ExceptionsNotifierInternal<TExceptionNotifier>(this OperationBuilder @this)
            where TExceptionNotifier : class, IExceptionNotifier, new()
        {
            @this.ExceptionNotifier = new TExceptionNotifier();
            return @this;
        }

        internal static OperationBuilder ExceptionsNotifierInternal(this OperationBuilder @this, IExceptionNotifier exceptionNotifier)
        {
            @this.ExceptionNotifier = exceptionNotifier;
            return @this;
        }

        /// <summary>
        /// Sets a specified <see cref="IRetryStrategy"/>. This must be used after using <see cref="Send{TSender}"/>.
        /// </summary>
        public static OperationBuilderAfterRetryStrategy<TRetryStrategy> WithRetryStrategy<TRetryStrategy>(this OperationBuilderAfterSendStep @this)
            where TRetryStrategy : class, IRetryStrategy, new()
        {
            // Only the after-send state offers this here, so a retry strategy comes after Send;
            // calling it again replaces the first strategy.
            @this.RetryStrategy = new TRetryStrategy();
            return new OperationBuilderAfterRetryStrategy<TRetryStrategy>(@this);
        }

        public static OperationBuilderAfterRetryStrategy WithRetryStrategy(this OperationBuilderAfterSendStep @this, IRetryStrategy retryStrategy)
        {
            @this.RetryStrategy = retryStrategy;
            return new OperationBuilderAfterRetryStrategy(@this);
        }

        /// <summary>
        /// Returns the built <see cref="IOperation"/>.
        /// </summary>
        public static IOperation ToOperation(this OperationBuilderAfterSendStep @this)
        {
            // Lets an operation end right after Send, with no retry strategy or notifier.
            return @this.ToOperation();
        }

        /// <summary>
        /// Returns the built <see cref="IOperation"/>.
        /// </summary>
        public static IOperation ToOperation(this OperationBuilderAfterRetryStrategy @this)
        {
            // Lets an operation end after a retry strategy, without an exception notifier.
            return @this.ToOperation();
        }

        /// <summary>
        /// Returns the built <see cref="IOperation"/>.
        /// </summary>
        public static IOperation ToOperation(this OperationBuilderDoneState @this)
        {
            // Ends the chain once a notifier has been set.
            return @this.ToOperation();
        }
    }
}
