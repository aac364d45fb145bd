/*
 * Types for the builder stage after a retry strategy is chosen; each constructor only hands the
 * existing builder to its base, and the generic form carries the strategy type.
 */
using UConnector.Config;

namespace UConnector.Api.V1 {
	public class OperationBuilderAfterRetryStrategy : OperationBuilder {
		internal OperationBuilderAfterRetryStrategy(OperationBuilder builder) : base(builder) {
		}
	}

	public class OperationBuilderAfterRetryStrategy<TRetryStrategy> : OperationBuilderAfterRetryStrategy where TRetryStrategy : class {
		internal OperationBuilderAfterRetryStrategy(OperationBuilder builder) : base(builder) {
		}
	}
}
