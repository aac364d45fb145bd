/*
 * Pipeline step that produces its output from a receiver and ignores the incoming work item's
 * input data. ExecuteStep first hands the incoming metadata to the receiver. It then calls Receive
 * and wraps the result in a new work item aimed at NextStep. The receiver's own metadata is merged
 * over the incoming metadata, so on a duplicate key the receiver's value wins.
 */
using System.Collections.Generic;
using UConnector.Config;
using UConnector.Extensions;
using UConnector.Framework;

namespace UConnector.Steps
{
    /// <summary>
    /// Class which handles how workitem are received.
    /// </summary>
    public class ReceiveStep : IStep
    {
        private readonly IReceiver _Receiver;

        public ReceiveStep(IReceiver receiver)
        {
            _Receiver = receiver;
        }

        public ReceiveStep(IReceiver receiver, IStep step) : this(receiver)
        {
            NextStep = step;
        }

        public IConfigurable GetConfigurable()
        {
            return _Receiver as IConfigurable;
        }

        public IStep NextStep { get; set; }

        public IStep PreviousStep { get; set; }

        public virtual WorkItem ExecuteStep(WorkItem workItem)
        {
            _Receiver.SetMetadata(workItem.Meta);
            
            // Dynamic dispatch lets Receive be called on whatever generic receiver type is
            // wrapped, and it fails at runtime if no matching method exists.
            var input = ((dynamic)_Receiver).Receive();
            return new WorkItem(input, NextStep, _Receiver.GetMetadata(), workItem.Meta);
        }

        public IEnumerable<IStep> GetSteps()
        {
            return new List<IStep> {NextStep};
        }

        public ICog GetCog()
        {
            return _Receiver;
        }
    }
}
