using UConnector.Attributes;

namespace UConnector.Framework
{
    /// <summary>
    /// The interface all decisions must implement if they are to be used in a DecisionStep.
    /// </summary>
    [InOut]
    public interface IDecision<in T> : IDecision
    {
        /// <summary>
        /// Returns true if the input to the projected meta fulfills the conditions set within this decision.
        /// </summary>
        /// <param name="input">The projected meta presented as input.</param>
        /// <returns>True if the input fulfills the conditions.</returns>
        bool Decide(T input);
    }

    public interface IDecision : ICog
    {
    }
}
