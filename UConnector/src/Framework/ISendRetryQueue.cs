/*
 * Retry-queue contract: QueueData takes an input with its step and returns metadata, DequeueData
 * takes metadata, and pending items come back as WorkItems.
 */
using System.Collections.Generic;
using UConnector.Steps;

namespace UConnector.Framework
{
    public interface ISendRetryQueue
    {
        IDictionary<string, object> QueueData(object input, IStep step);
        void DequeueData(IDictionary<string, object> metadata);
        IEnumerable<WorkItem> AllRetryWorkItems();
        bool HasRetryWorkItems();
    }
}
