using System.Collections.Generic;
using UConnector.Config;
using UConnector.Extensions;
using UConnector.Framework;

namespace UConnector.Steps
{
    /// <summary>
    /// Class which keeps the state of nexts steps and invokes the sender.
    /// </summary>
    public class SendStep : IStep
    {
        private readonly ISender _Sender;

        public SendStep(ISender sender)
        {
            NextStep = null;
            _Sender = sender;
        }

        public IConfigurable GetConfigurable()
        {
            return _Sender as IConfigurable;
        }

        /// <summary>
        /// The next step after calling Send on the sender.
        /// </summary>
        public IStep NextStep { get; set; }

        public IStep PreviousStep { get; set; }

        public virtual WorkItem ExecuteStep(WorkItem workItem)
        {
            _Sender.SetMetadata(workItem.Meta);
            
            ((dynamic)_Sender).Send((dynamic)workItem.InputData);
            return new WorkItem(workItem.InputData, NextStep, _Sender.GetMetadata(), workItem.Meta);
        }

        public IEnumerable<IStep> GetSteps()
        {
            return new List<IStep> { NextStep };
        }

        public ICog GetCog()
        {
            return _Sender;
        }
    }
}
