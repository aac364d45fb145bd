/*
 * Pass-through step that records the work item's input data in a send retry queue before handing
 * it on.
 */
using UConnector.Attributes;
using UConnector.Extensions;
using UConnector.Framework;

namespace UConnector.Steps
{
    [InternalStep]
    class AddToSendQueueStep<T> : TransformStep<PassThroughTransformer<T>>, IHaveSendRetryQueue
    {
        /// <summary>
        /// The getter is private and the setter is public, so the queue is injected from outside
        /// and read only by this step.
        /// </summary>
        public ISendRetryQueue SendRetryQueue { private get; set; }

        public AddToSendQueueStep()
        {
        }
        public AddToSendQueueStep(IStep step)
        {
            NextStep = step;
        }

        /// <summary>
        /// With a queue, the id returned by QueueData is added to the new work item along with the
        /// existing Meta. Without a queue, data and Meta go on unchanged.
        /// </summary>
        public override WorkItem ExecuteStep(WorkItem workItem)
        {
            if (SendRetryQueue != null)
            {
                dynamic metaId = SendRetryQueue.QueueData(workItem.InputData, this);
                return new WorkItem(workItem.InputData, NextStep, metaId, workItem.Meta);
            }
            return new WorkItem(workItem.InputData, NextStep, workItem.Meta);
        }
    }
}
