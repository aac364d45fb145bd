using System.Collections.Generic;
using UConnector.Config;
using UConnector.Framework;

namespace UConnector.Steps
{
    /// <summary>
    /// A step which has been configured with a slot in a program.
    /// </summary>
    public interface IStep
    {
        IStep NextStep { get; set; }

        IStep PreviousStep { get; set; }

        IConfigurable GetConfigurable();

        /// <summary>
        /// Invoke current step inside the workItem.
        /// </summary>
        /// <param name="workItem">The input to the current step given as work item</param>
        /// <returns>The next step in the pipleline after the current step</returns>
        WorkItem ExecuteStep(WorkItem workItem);

        IEnumerable<IStep> GetSteps();

        ICog GetCog();
    }
}
