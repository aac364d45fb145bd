/*
 * Quartz job that runs one configured operation each time a trigger fires, building a fresh engine
 * with a new send retry queue every time.
 */
using System;
using Common.Logging;
using Quartz;
using UConnector.Framework;

namespace UConnector.Server {
    /// <summary>
    /// Quartz will not run two executions of the same job key at once, so overlapping fires of one
    /// operation wait.
    /// </summary>
    [DisallowConcurrentExecution]
    public class StepJob : IJob {
        private readonly ILog log = LogManager.GetCurrentClassLogger();

        public IOperation Operation { get; set; }

        public IOperationEngineFactory EngineFactory { get; set; } 

        public ISendRetryQueueFactory SendRetryQueueFactory { get; set; }

        public void Execute(IJobExecutionContext context) {
            try {
                log.InfoFormat("{0} of {1}", context.Trigger.JobKey.Name, context.Trigger.Key.Name);
                var engine = EngineFactory.Create();
                engine.SendRetryQueue = SendRetryQueueFactory.Create();
                engine.Execute(Operation);
            }
            catch (Exception ex) {
                log.Error(string.Format("Exception throw during execution of job '{0}'", context.Trigger.JobKey.Name), ex);
                // Wrapping reports the failure to the scheduler as a job execution error.
                throw new JobExecutionException(ex);
            }
        }
    }
}
