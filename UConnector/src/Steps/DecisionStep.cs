using System.Collections.Generic;
using UConnector.Config;
using UConnector.Extensions;
using UConnector.Framework;

namespace UConnector.Steps
{
    /// <summary>
    /// Handles Decision steps.
    /// </summary>
    /// <typeparam name="T">The type of the contained decision.</typeparam>
    public class DecisionStep<T> : IStep where T : class, IDecision, new()
    {
        public IDecision _Decision;

        /// <summary>
        /// Constructor takes a step to be invoked when
        /// the contained decision evaluates to true.
        /// </summary>
        /// <param name="trueStep">Step to be taken when decision results are true</param>
        public DecisionStep(IStep trueStep)
        {
            _Decision = new T();
            TrueStep = trueStep;
        }

        public IStep TrueStep { get; set; }

        #region IStep Members

        public IConfigurable GetConfigurable()
        {
            return _Decision as IConfigurable;
        }

        /// <summary>
        /// The step taken when the decision returns false.
        /// </summary>
        public IStep NextStep { get; set; }

        public IStep PreviousStep { get; set; }

        /// <summary>
        /// Will call the decision.
        /// If true the work item goes on to the true step.
        /// Otherwise it goes on to the next step.
        /// </summary>
        /// <param name="workItem">The next work item to be executed.</param>
        /// <returns>The workitem directly after the invoked step</returns>
        public WorkItem ExecuteStep(WorkItem workItem)
        {
            _Decision.SetMetadata(workItem.Meta);
            
            var result = ((dynamic)_Decision).Decide((dynamic)workItem.InputData);
            IStep nextStep = result ? TrueStep : NextStep;


            return new WorkItem(workItem.InputData, nextStep, _Decision.GetMetadata(), workItem.Meta);
        }
        #endregion

        public IEnumerable<IStep> GetSteps()
        {
            return new List<IStep> { TrueStep, NextStep };
        }

        public ICog GetCog()
        {
            return _Decision;
        }
    }
}
