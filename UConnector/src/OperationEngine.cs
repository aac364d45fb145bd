/*
 * Runs an operation as a chain of steps, handing each WorkItem's result to the next step by
 * recursion. Debatching steps fan an enumerable out into one work item per element, while batching
 * steps park work items in a dictionary keyed by the following step and a size. After the first
 * pass, the parked inputs are regrouped into typed lists of that size and run, repeating until
 * nothing is parked. If a send retry queue was set, queued retry items are rerun in rounds the
 * retry strategy allows, each round followed by draining batches. A step's exception is logged,
 * passed to the operation's notifier and ends that branch.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using UConnector.Framework;
using UConnector.Steps;

namespace UConnector
{
    public class OperationEngine : IOperationEngine, IHaveSendRetryQueue
    {
        private readonly ILog _log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Keyed by (next step, batch size); Tuple equality compares both parts, so one step used
        /// with two sizes gets two separate lists.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<IStep, int>, IList<WorkItem>> _batchingQueue;
        private IExceptionNotifier _exceptionNotifier;
        private IRetryStrategy _retryStrategy;

        public OperationEngine()
        {
            _batchingQueue = new ConcurrentDictionary<Tuple<IStep,int>, IList<WorkItem>>();
        }

        public ISendRetryQueue SendRetryQueue { private get; set; }

        public void Execute(IOperation operation)
        {
            // Kept in fields because ExecuteStep and the retry loop read them; each Execute call
            // overwrites them.
            _exceptionNotifier = operation.ExceptionNotifier;
            _retryStrategy = operation.RetryStrategy;

            var workItem = new WorkItem(null, operation.FirstStep, null);
            ExecuteInternal(workItem);

            // Running a batch can park new items for a later batching step, so passes repeat until
            // one finds the queue already empty.
            while (ProcessBacthingQueueUntilEmpty())
            {
            }

            if (SendRetryQueue != null)
            {
                ProcessRetryQueueUntilEmpty();
            }

            if (SendRetryQueue != null && SendRetryQueue.HasRetryWorkItems())
            {
                _log.Warn("The retry limit has been exceeded! Items are still in the retry queue.");
            }
        }

        private bool ProcessBacthingQueueUntilEmpty()
        {
            var queueChanged = false;
            // The result is true when at least one pass ran.
            while (_batchingQueue.Count != 0)
            {
                queueChanged = true;
                ProcessBatchingQueue();
            }
            return queueChanged;
        }

        private void ProcessRetryQueueUntilEmpty()
        {
            if (SendRetryQueue == null || _retryStrategy == null)
            {
                return;
            }

            // Attempt numbers run from 1 to 98, but the loop stops sooner once the queue is empty
            // or the strategy refuses an attempt.
            for (int i = 1; i < 99; i++)
            {
                if (SendRetryQueue.HasRetryWorkItems() && _retryStrategy.Retry(i))
                {
                    // ToList takes a snapshot, so the queue can gain items while this round
                    // executes.
                    foreach (var retryWorkItem in SendRetryQueue.AllRetryWorkItems().ToList())
                    {
                        ExecuteInternal(retryWorkItem);
                    }

                    while (ProcessBacthingQueueUntilEmpty())
                    {
                    }
                }
                else
                {
                    _log.Info("Returning from the retry loop.");

                    return;
                }
            }
        }

        protected virtual void ProcessBatchingQueue()
        {
            var toExecute = _batchingQueue.AsEnumerable();

            foreach (var elements in toExecute)
            {
                // The key is removed before its items run, so items parked under the same key
                // meanwhile go into a fresh list for the next pass.
                _batchingQueue.TryRemove(elements.Key, out _);

                // Builds a List<T> from the runtime type of the first item's input, so the step
                // receives a typed list rather than a list of objects.
                var toList = typeof(List<>)
                    .MakeGenericType(elements.Value.First().InputData.GetType());
                dynamic container = Activator.CreateInstance(toList);

                foreach (var element in elements.Value)
                {
                    container.Add((dynamic)element.InputData);
                }

                int size = elements.Key.Item2;
                // Ceiling division: 7 items with size 3 gives (7-1)/3 + 1 = 3 chunks holding 3, 3
                // and 1.
                int loops = (container.Count - 1)/size + 1;
                for (int i = 0; i < loops; i++)
                {
                    dynamic activeList = Enumerable.ToList(Enumerable.Take(Enumerable.Skip(container, i*size), size));
                    // The chunk goes straight to the stored step with no Meta.
                    var workItem = new WorkItem(activeList, elements.Key.Item1, null);
                    ExecuteInternal(workItem);
                }
            }
        }

        protected virtual void AddToBatchingExecution(IStep step, int size, WorkItem workItem)
        {
            var tuple = new Tuple<IStep, int>(step, size);
            if (!_batchingQueue.ContainsKey(tuple))
            {
                if (!_batchingQueue.TryAdd(tuple, new List<WorkItem>()))
                {
                    throw new Exception("Could not add the element to the ConcurrentDictionary");
                }
            }
            _batchingQueue[tuple].Add(workItem);
        }

        protected virtual void ExecuteInternal(WorkItem workItem)
        {
            if (workItem == null || workItem.Step == null)
            {
                return;
            }

            // Debatching is tested before batching, so a step reporting both is debatched.
            if (workItem.IsDebatchingStep())
            {
                Debatch(workItem);
            }
            else if (workItem.IsBatchingStep())
            {
                Batch(workItem);
            }
            else
            {
                // A null result, including the one returned after a caught exception, ends this
                // branch at the null check above.
                WorkItem next = ExecuteStep(workItem);
                ExecuteInternal(next);
            }
        }

        private void Debatch(WorkItem workItem)
        {
            foreach (var sub in (IEnumerable) workItem.InputData)
            {
                // Each element keeps the parent's Meta.
                var subWorkItem = new WorkItem(sub, workItem.Step.NextStep, workItem.Meta);
                ExecuteInternal(subWorkItem);
            }
        }

        private void Batch(WorkItem workItem)
        {
            // Size is read dynamically from the batching step; the item waits under the step that
            // follows it.
            int size = ((dynamic) workItem.Step).Size;
            AddToBatchingExecution(workItem.Step.NextStep, size, workItem);
        }

        private WorkItem ExecuteStep(WorkItem workItem)
        {
            try
            {
                _log.DebugFormat("Executing step: {0}", workItem.Step.GetType().ToString());

                var retrySender = workItem.Step as IHaveSendRetryQueue;
                if (retrySender != null)
                {
                    // Steps that send get the engine's retry queue, so items they enqueue are
                    // rerun by ProcessRetryQueueUntilEmpty.
                    retrySender.SendRetryQueue = SendRetryQueue;
                }

                return workItem.Step.ExecuteStep(workItem);
            }
            catch (Exception exception)
            {
                HandleException(exception);
            }
            return null;
        }

        private void HandleException(Exception exception)
        {
            _log.Error("Exception caught when executing step", exception);

            if (_exceptionNotifier != null)
            {
                _exceptionNotifier.Notify(exception);
            }
        }
    }
}
