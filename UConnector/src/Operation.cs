using UConnector.Config;
using UConnector.Config.Extensions;
using UConnector.Framework;
using UConnector.Steps;
using UConnector.Helpers;

namespace UConnector
{
    /// <summary>
    /// Base class whose subclasses describe their step chain in BuildOperation. The constructor
    /// copies its FirstStep, ExceptionNotifier and RetryStrategy.
    /// </summary>
    public abstract class Operation : InternalOperation
	{
        protected abstract IOperation BuildOperation();

        protected Operation(string name) : base(name, null)
        {
            // BuildOperation runs during base construction, before the subclass constructor body
            // runs.
            var op = BuildOperation();
            FirstStep = op.FirstStep;
            ExceptionNotifier = op.ExceptionNotifier;
            RetryStrategy = op.RetryStrategy;
        }

        /// <summary>
        /// Without a name argument, Name is set to null.
        /// </summary>
        protected Operation() : this(null)
        {
            
        }
	}
}
