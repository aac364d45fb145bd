/*
 * Builder state types for each kind of step just added: standard, send, batching and debatching.
 * Each constructor passes the running builder to its base, so the chain keeps growing as states
 * change. The generic forms record the previous step's type as a class-constrained parameter; the
 * non-generic forms give the shared base type.
 */
using UConnector.Config;
using UConnector.Steps;

namespace UConnector.Api.V1 {
	public class OperationBuilderAfterStandardStep : OperationBuilderBuildingState {
		/// <summary>
		/// Begins a chain from a lone first step, where the other constructors continue an existing
		/// builder.
		/// </summary>
		internal OperationBuilderAfterStandardStep(IStep firstStep) : base(firstStep) { }

		internal OperationBuilderAfterStandardStep(OperationBuilder builder): base(builder) {
		}
	}

	/// <summary>
	/// Send-step state sits under the standard-step state, so code written for that state also
	/// accepts it.
	/// </summary>
	public class OperationBuilderAfterSendStep : OperationBuilderAfterStandardStep {
		internal OperationBuilderAfterSendStep(OperationBuilder builder) : base(builder) {
		}
	}

	public class OperationBuilderAfterSendStep<TPrevStep> : OperationBuilderAfterSendStep where TPrevStep : class {
		internal OperationBuilderAfterSendStep(OperationBuilder builder) : base(builder) {
		}
	}


	public class OperationBuilderAfterStandardStep<TPrevStep> : OperationBuilderAfterStandardStep where TPrevStep : class {
		internal OperationBuilderAfterStandardStep(OperationBuilder builder) : base(builder) { }
	}

	public class OperationBuilderAfterBatchingStep : OperationBuilderBuildingState {
		internal OperationBuilderAfterBatchingStep(OperationBuilder builder) : base(builder) { }
	}

	public class OperationBuilderAfterBatchingStep<TPrevStep> : OperationBuilderAfterBatchingStep where TPrevStep : class {
		internal OperationBuilderAfterBatchingStep(OperationBuilder builder) : base(builder) { }
	}

	/// <summary>
	/// Unlike the others, this generic form derives from a non-generic debatching state declared
	/// elsewhere.
	/// </summary>
	public class OperationBuilderAfterDebatchingStep<TPrevStep> : OperationBuilderAfterDebatchingStep where TPrevStep : class {
		internal OperationBuilderAfterDebatchingStep(OperationBuilder builder) : base(builder) { }
	}
}
