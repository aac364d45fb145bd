using System.Collections.Generic;
using UConnector.Validatation.Validators;

namespace UConnector.Validatation
{
    /// <summary>
    /// Runs each validator over the steps of an operation; a validator throws on a broken rule.
    /// </summary>
    public class OperationValidater
    {
        private readonly IEnumerable<IValidator> _Validators = new IValidator[] { new BatchValidator(), new SpecialRules() };

        public void Validate(IOperation operation)
        {
            foreach (var validator in _Validators)
            {
                validator.Validate(operation.FirstStep);
            }
        }
    }
}
