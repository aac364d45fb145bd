/*
 * Checks a step tree so that no two debatching steps, and no two batching steps, follow each other
 * directly along a parent-to-child path. The validator walks the tree recursively, passing each
 * parent's flow type down to its children. It throws on the first violation it finds.
 */
using System;
using UConnector.Extensions;
using UConnector.Steps;

namespace UConnector.Validatation.Validators
{
    public class BatchValidator : IValidator
    {
        public void Validate(IStep currentStep)
        {
            // The root is compared against Normal, so it may itself be a batching or debatching
            // step.
            FlowType type = GetBatchStepValue(currentStep, FlowType.Normal);
            ValidateBatchSteps(currentStep, type);
        }

        /// <summary>
        /// Classifies the step and compares it with its parent's flow type. A step matching its
        /// parent's type throws; a plain step resets the type to Normal. For example, Debatch →
        /// Debatch throws, while Debatch → plain → Debatch passes. Debatching is tested first, so a
        /// step reporting both counts as debatching.
        /// </summary>
        private FlowType GetBatchStepValue(IStep currentStep, FlowType value)
        {
            if (currentStep.IsDebatchingStep())
            {
                if (value == FlowType.Debatching)
                {
                    throw new Exception("Too many debatching in a row. Only one allowed.");
                }
                value = FlowType.Debatching;
            }
            else if (currentStep.IsBatchingStep())
            {
                if (value == FlowType.Batching)
                {
                    throw new Exception("Too many batching in a row. Only one allowed.");
                }
                value = FlowType.Batching;
            }
            else
            {
                value = FlowType.Normal;
            }
            return value;
        }

        /// <summary>
        /// Null children are skipped, and siblings are each checked against the same parent flow
        /// type.
        /// </summary>
        private void ValidateBatchSteps(IStep currentStep, FlowType currentStepValue)
        {
            foreach (var step in currentStep.GetSteps())
            {
                if (step == null)
                {
                    continue;
                }
                ValidateBatchSteps(step, GetBatchStepValue(step, currentStepValue));
            }
        }
    }
}
