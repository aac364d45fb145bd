/*
 * Validator whose Validate calls GetAllDescendantSteps on the given step and returns nothing.
 */
using UConnector.Extensions;
using UConnector.Steps;

namespace UConnector.Validatation.Validators
{
    public class SpecialRules : IValidator
    {
        public void Validate(IStep currentStep)
        {
            currentStep.GetAllDescendantSteps();
        }
    }
}
