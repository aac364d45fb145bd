/*
 * Final builder state reached once building is done; the generic form carries the exception
 * notifier type, and both only pass the builder to their base.
 */
using UConnector.Config;

namespace UConnector.Api.V1
{
	public class OperationBuilderDoneState : OperationBuilder {
		internal OperationBuilderDoneState(OperationBuilder builder) : base(builder) {
		}
	}

	public class OperationBuilderDoneState<TExeptionNotifier> : OperationBuilderDoneState where TExeptionNotifier : class {
		internal OperationBuilderDoneState(OperationBuilder builder) : base(builder) {
		}
	}
}
