/*
 * Pass-through step that removes a work item's entry from the send retry queue.
 */
using UConnector.Attributes;
using UConnector.Extensions;
using UConnector.Framework;

namespace UConnector.Steps
{
    [InternalStep]
    class RemoveFromSendQueueStep<T> : TransformStep<PassThroughTransformer<T>>, IHaveSendRetryQueue
    {
        public ISendRetryQueue SendRetryQueue { private get; set; }

        public RemoveFromSendQueueStep()
        {
        }
        public RemoveFromSendQueueStep(IStep step)
        {
            NextStep = step;
        }

        /// <summary>
        /// Passes the item's Meta to DequeueData. When no queue has been set, the step only
        /// forwards the item.
        /// </summary>
        public override WorkItem ExecuteStep(WorkItem workItem)
        {

            if (SendRetryQueue != null)
            {
                SendRetryQueue.DequeueData(workItem.Meta);
            }
            return new WorkItem(workItem.InputData, NextStep, workItem.Meta);
        }
    }
}
