/*
 * Contract for validators that inspect a pipeline starting from a given step.
 */
using UConnector.Steps;

namespace UConnector.Validatation.Validators
{
    public interface IValidator
    {
        void Validate(IStep currentStep);
    }
}
