/*
 * Attaches one cron trigger per configured schedule to a job already stored in the scheduler.
 */
using System.Collections.Generic;
using Common.Logging;
using Quartz;
using UConnector.Config.Configuration;

namespace UConnector.Server {
    internal class ScheduleBuilder {
        private readonly IScheduler _scheduler;

        private readonly ILog _log = LogManager.GetCurrentClassLogger();

        public ScheduleBuilder(IScheduler scheduler) {
            _scheduler = scheduler;
        }

        public void Add(IJobDetail jobDetail, IEnumerable<CronScheduleElement> schedules) {
            foreach (var schedule in schedules) {
                _log.InfoFormat("Adding schedule '{0}' to '{1}'", schedule.Name, jobDetail.Key);

                // The trigger's name is the schedule name and its group is the job's name, so
                // equal schedule names on different jobs do not collide.
                var trigger = TriggerBuilder.Create()
                    .WithCronSchedule(schedule.Cron)
                    .ForJob(jobDetail)
                    .WithIdentity(schedule.Name, jobDetail.Key.Name)
                    .Build();

                _scheduler.ScheduleJob(trigger);
            }
        }
    }
}
