/*
 * Checks the server's scheduling path. ShelvedService.Start must leave Quartz's default scheduler
 * unstarted when the licence check fails. An operation loaded from a compiled DLL and a config
 * folder must run on its cron schedule and then follow pause, continue and stop.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Quartz;
using Quartz.Impl;
using UConnector.Config;
using UConnector.Config.Configuration;
using UConnector.Framework;
using UConnector.Server;
using UConnector.Server.Licensing;
using UConnector.Validatation;
using Xunit;

namespace UConnector.Tests
{
    // One class, so that its tests, which share Quartz's default scheduler, run one after another.
    public class ServerTests
    {
        [Fact]
        public void StartStopsAtTheLicenceCheckWithOrWithoutAKey()
        {
            // With no key file, the test expects the licence check to report KeyMissing and the
            // scheduler to stay stopped.
            new ShelvedService().Start();
            Assert.False(StdSchedulerFactory.GetDefaultScheduler().IsStarted);
            Assert.Equal(LicenseStatus.KeyMissing, LicensingService.AuthenticateLicense().LicenseStatus);

            File.WriteAllText("uConnector.key", "ABCD-EFGH");
            try
            {
                Assert.Equal(LicenseStatus.InvalidKey, LicensingService.AuthenticateLicense().LicenseStatus);
            }
            finally
            {
                // Deleted in finally so that later tests never see the key, even when the assert
                // fails.
                File.Delete("uConnector.key");
            }
        }

        [Fact]
        public void BehindTheLicenceCheckTheOperationRunsOnItsScheduleAndPausesContinuesAndStops()
        {
            var service = new ShelvedService();
            var scheduler = StdSchedulerFactory.GetDefaultScheduler();
            var root = OperationFolder.Create("Scheduled");
            // Multiply's Unit is [Required] and has no default, so the kg option is supplied for
            // the multiply conf.
            OperationFolder.WriteConfig(root, "scheduled", OperationFolder.Compile(root, "ScheduledOps"), "<option name=\"Unit\" value=\"kg\" />");
            try
            {
                // As ShelvedService.Start does after the licence check.
                var item = new OperationConfigurationReader().ReadOperationSectionItems(root).Single(x => x.Section.Enabled);
                var section = item.Section;
                var operation = ObjectFactory.CreateOperation(section.Type);
                // Options that the config lacks are added and saved back to the file before the
                // configuration is applied and validated.
                section.AddMissingConfigurationOptions(operation);
                new OperationSectionService().SaveSection(item.Path, section);
                operation.SetConfiguration(section.GetConfiguration());
                operation.ValidateConfiguration();
                ObjectFactory.Resolve<OperationValidater>().Validate(operation);
                var jobData = new JobDataMap {
                    {"Operation", operation},
                    {"EngineFactory", ObjectFactory.Resolve<IOperationEngineFactory>()},
                    {"SendRetryQueueFactory", ObjectFactory.Resolve<ISendRetryQueueFactory>()}
                };
                var jobDetail = JobBuilder.Create<StepJob>().UsingJobData(jobData).WithIdentity(section.Name).Build();
                // The job is keyed by section name and replaces any job of that name left in the
                // shared default scheduler.
                scheduler.AddJob(jobDetail, true, true);
                new ScheduleBuilder(scheduler).Add(jobDetail, section.CronSchedules.Cast<CronScheduleElement>());
                scheduler.Start();

                var sent = OperationTests.Cog<Collector>(operation).Sent;
                var watch = Stopwatch.StartNew();
                while (sent.Count < 2 && watch.ElapsedMilliseconds < 10000) Thread.Sleep(100);
                Assert.Equal(new[] { 2, 4 }, sent.First());
                Assert.True(sent.Count >= 2);

                // The test expects the trigger's name to come from the cron schedule and its group
                // from the section name.
                var trigger = new TriggerKey("everySecond", "scheduled");
                service.Pause();
                Assert.Equal(TriggerState.Paused, scheduler.GetTriggerState(trigger));
                service.Continue();
                Assert.Equal(TriggerState.Normal, scheduler.GetTriggerState(trigger));
            }
            finally
            {
                service.Stop();
            }
            // service.Stop is expected to shut the default scheduler down.
            Assert.True(scheduler.IsShutdown);
        }
    }
}
