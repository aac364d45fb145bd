/*
 * Builds a doubly linked chain of processing steps and turns it into an operation that carries the
 * configured exception notifier and retry strategy. Each call to Set appends after the current
 * tail, so the first step set becomes the head and later calls only move the tail. The first and
 * last step lookups walk inward from either end past steps that report themselves as internal. The
 * FirstStep and LastStep properties still expose the raw ends.
 */
using UConnector.Framework;
using UConnector.Extensions;
using UConnector.Steps;

namespace UConnector.Config
{
    /// <summary>Represents the configuration of each operation.
    /// Each specialized configuration derives from here.</summary>
    public abstract class OperationBuilder 
    {
        /// <summary>Configures the first step of a flow of steps.</summary>
        protected IStep _FirstStep;

        /// <summary>Configures the last step in a flow of steps. This is also just a link, the
        /// first and last steps are all linked through the PreviousStep, NextStep
        /// properties of each IStep object.</summary>
        protected IStep _LastStep;

        /// <summary>Represents the exception notifier that will be hooked to this operation.</summary>
        protected IExceptionNotifier _ExceptionNotifier;

        /// <summary>Represents the strategy of retries that will be hooked to this operation.</summary>
        protected IRetryStrategy _RetryStrategy;


        /// <summary>Represents an operation configuration with a specific step.</summary>
        /// <param name="firstStep">The first step in the operation to be configured.</param>
        protected OperationBuilder(IStep firstStep)
        {
            // Both ends are null here, so the given step becomes both head and tail; a null step
            // leaves both null.
            Set(firstStep);
        }

      

        /// <summary>Represents an operation configuration with other configuration settings.</summary>
        /// <param name="copyOfThis">Another configuration to copy setings from.</param>
        protected OperationBuilder(OperationBuilder copyOfThis)
        {
            // Only references are copied, so both builders share the same step objects. A later
            // Set on either one sets NextStep on the shared tail, and the other builder sees that
            // link too.
            _FirstStep = copyOfThis._FirstStep;
            _LastStep = copyOfThis._LastStep;
            _ExceptionNotifier = copyOfThis._ExceptionNotifier;
            _RetryStrategy = copyOfThis._RetryStrategy;
        }

        /// <summary>Set the first or last step of an operation, linking the two together.</summary>
        /// <param name="step">An IStep type object to be configured.</param>
        /// <seealso cref="IStep"/>
        internal void Set(IStep step)
        {
        
           // On the first call there is no tail to link to. After that, step must be non-null,
           // because its PreviousStep is assigned.
           if (_LastStep != null) 
            {
                _LastStep.NextStep = step;
                step.PreviousStep = _LastStep;
            }

            // The head is kept once set. For example, Set(A), Set(B), Set(C) gives head A and tail
            // C, with A.NextStep = B, B.PreviousStep = A, B.NextStep = C and C.PreviousStep = B.
            _FirstStep = _FirstStep ?? step;
            _LastStep = step;
        }

        /// <summary>Gets the first external step. Internal steps are like
        /// nodes in linked list, they are control steps.</summary>
        /// <returns>IStep type object, a step that is not internal.</returns>
        internal IStep GetFirstStep()
        {
            return GetFirstExternalStep();
        }

        /// <summary>Gets the last external step. Internal steps are like
        /// nodes in linked list, they are control steps.</summary>
        /// <returns>IStep type object, a step that is not internal.</returns>
        internal IStep GetLastStep()
        {
            return GetLastExternalStep();
        }

        /// <summary>Constructs an internal operation.</summary>
        /// <returns>An internal operation configured in this class.</returns>
        internal IOperation ToOperation()
        {
            return ToOperation(string.Empty);
        }

        /// <summary>Constructs an internal operation with a given name.</summary>
        /// <param name="name">The name of the operation.</param>
        /// <returns>An internal operation configured in this class.</returns>
        internal IOperation ToOperation(string name)
        {
            // The operation gets the raw head, internal steps included, and the notifier and retry
            // strategy as they are now; assigning them on the builder later does not change this
            // operation.
            return new InternalOperation(name, _FirstStep) { ExceptionNotifier = _ExceptionNotifier, RetryStrategy = _RetryStrategy };
        }

        /// <summary>Checks if the last step configured in the operation is internal, if yes it 
        /// climbs up the step chain until it finds an external step.</summary>
        /// <returns>An external last step.</returns>
        internal IStep GetLastExternalStep()
        {
            var step = _LastStep;

            // Walks back through PreviousStep and returns null if the chain is empty or every step
            // is internal. For example, A (external), B (internal), C (internal) returns A.
            while( step != null && step.IsInternalStep() )
            {
                step = step.PreviousStep;
            }

            return step;
        }

        /// <summary>Checks if the first step configured in the operation is internal, if yes it
        /// climbs down the step chain until it finds an external step.</summary>
        /// <returns>An external first step.</returns>
        internal IStep GetFirstExternalStep()
        {
            var step = _FirstStep;

            // Mirror of the tail walk through NextStep; for example, an internal X followed by A
            // returns A.
            while(step != null && step.IsInternalStep() )
            {
                step = step.NextStep;
            }

            return step;
        }


        /// <summary>Accesses the first step in the operation.</summary>
        internal IStep FirstStep
        {
            // Unlike GetFirstStep, this may return an internal step.
            get { return _FirstStep; }
        }

        /// <summary>Accesses the last step in the operation.</summary>
        internal IStep LastStep
        {
            get { return _LastStep; }
        }

        /// <summary>Accesses and modifies the ExceptionNotifier property of an operation.</summary>
        /// <seealso cref="IExceptionNotifier"/>
        internal IExceptionNotifier ExceptionNotifier
        {
            get { return _ExceptionNotifier; }
            // Only operations built after this assignment receive the new notifier.
            set { _ExceptionNotifier = value; }
        }

        /// <summary>Accesses and modifies the RetryStrategy property.</summary>
        /// <seealso cref="IRetryStrategy"/>
        internal IRetryStrategy RetryStrategy
        {
            get { return _RetryStrategy; }
            set { _RetryStrategy = value; }
        }
    }
}
