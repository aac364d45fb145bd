/*
 * Runs configured operations on a Quartz scheduler. Start first checks the license, then reads
 * every operation section from the operations folder. For each enabled section it creates the
 * operation, applies and validates its configuration, stores it as a StepJob and attaches its cron
 * schedules. The scheduler starts only after every section succeeds. Stop and Dispose shut the
 * scheduler down, while Pause and Continue suspend and resume all its triggers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using Common.Logging;
using Quartz;
using Quartz.Impl;
using UConnector.Config;
using UConnector.Config.Configuration;
using UConnector.Extensions;
using UConnector.Framework;
using UConnector.Server.Licensing;
using UConnector.Validatation;

namespace UConnector.Server {
    public class ShelvedService : IShelvedService, IDisposable {
        private static decimal UCONNECTOR_VERSION = 1.0M;

        private readonly IScheduler _scheduler;
        private readonly OperationValidater _validater;
        private readonly ILog _log = LogManager.GetCurrentClassLogger();

        public ShelvedService() {
            // Obtains the factory's default scheduler, which Stop, Pause, Continue and Dispose all
            // act on.
            _scheduler = StdSchedulerFactory.GetDefaultScheduler();
            _validater = ObjectFactory.Resolve<OperationValidater>();
        }

        public void Dispose() {
            if(_scheduler != null)
                _scheduler.Shutdown(false);
        }

        public void Start() {
            // A failed check returns without adding jobs or starting the scheduler, so no
            // operation runs.
            if (!ValidateLicense())
                return;

            try {
                var builder = new ScheduleBuilder(_scheduler);
                var sectionService = new OperationSectionService();
                var configurationFiles = GetSectionItemsFromConfiguration();
                // Disabled sections are skipped; if none is enabled, Start throws and reports how
                // many sections were found.
                var enabledConfigurationFiles = configurationFiles.Where(x => x.Section.Enabled).ToList();
                if (enabledConfigurationFiles.Count == 0)
                    throw new Exception(string.Format("There are no enabled configuration files. Found '{0}' with the enabled flag set to 'False'", configurationFiles.Count()));
                
                foreach (var item in enabledConfigurationFiles) {
                    var section = item.Section;

                    _log.InfoFormat("Creating an instance of: {0}", item.Section.Type.FullName);
                    var operation = ObjectFactory.CreateOperation(section.Type);

                    // Adds options the operation exposes but the section lacks, then writes the
                    // section back to its file.
                    if (UConnectorSection.Instance.AddMissingOperationOptions) {
                        _log.InfoFormat("Adding missing operation options to: {0}", item.Section.Name);
                        section.AddMissingConfigurationOptions(operation);
                        sectionService.SaveSection(item.Path, section);
                    }

                    _log.Info("Reading configuration options from section.");
                    var configuration = section.GetConfiguration();

                    _log.Info("Settings option on operation.");
                    operation.SetConfiguration(configuration);

                    _log.Info("Validating operation configuration.");
                    operation.ValidateConfiguration();

                    _log.Info("Validating operation.");
                    _validater.Validate(operation);

                    _log.Info("Setting up new JobDataMap.");
                    // The key names match StepJob's property names, and Quartz's default job
                    // factory sets those properties from this map before each run.
                    var jobData = new JobDataMap {
                        {"Operation", operation},
                        {"EngineFactory", ObjectFactory.Resolve<IOperationEngineFactory>()},
                        {"SendRetryQueueFactory", ObjectFactory.Resolve<ISendRetryQueueFactory>()}
                    };

                    _log.Info("Creating new job detail.");
                    IJobDetail jobDetail = JobBuilder.Create<StepJob>()
                        .UsingJobData(jobData)
                        .WithIdentity(section.Name)
                        .Build();

                    _log.Info("Adding job to the scheduler.");
                    // Replacing lets a later section with the same name overwrite this job. The
                    // last flag allows storing this non-durable job before any trigger exists,
                    // which the schedule step below needs.
                    _scheduler.AddJob(jobDetail, true, true);

                    _log.Info("Adding cron schedules.");
                    // Must follow AddJob, since each trigger refers to the stored job by its key.
                    builder.Add(jobDetail, section.CronSchedules.Cast<CronScheduleElement>());
                }

                _log.Info("Starting Shelved Service.");
                _scheduler.Start();
            }
            catch (Exception ex) {
                // Rethrown after logging so the host sees the failure; jobs added for earlier
                // sections stay stored, but the scheduler is not started.
                _log.Error(ex.Message, ex);
                throw;
            }
        }

        private IEnumerable<OperationSectionItem> GetSectionItemsFromConfiguration() {
            string configurationPath = UConnectorSection.Instance.OperationsPath.ToAbsolutePath();

            // A relative OperationsPath is made absolute first; a missing folder aborts Start
            // through its catch.
            if (!Directory.Exists(configurationPath))
                throw new IOException(string.Format("The path {0} defined on the <uConnector ... /> element does not exist.", configurationPath));

            var reader = new OperationConfigurationReader();

            return reader.ReadOperationSectionItems(configurationPath);
        }

        public void Stop() {
            _log.Info("Stopping shelved service.");
            // False means shutdown does not wait for running jobs to finish.
            _scheduler.Shutdown(false);
        }

        public void Pause() {
            _log.Info("Pausing shelved service.");
            _scheduler.PauseAll();
        }

        public void Continue() {
            _log.Info("Continuing shelved service.");
            _scheduler.ResumeAll();
        }

        private bool ValidateLicense() {
            _log.Info("Authenticating license.");
            var authenticationResult = LicensingService.AuthenticateLicense();
            var valid = true;

            // Fails on any non-Valid status or on a licensed version below 1.0. For example,
            // status Valid with product info "0.9,pro" fails on the version.
            if (authenticationResult.LicenseStatus != LicenseStatus.Valid || (authenticationResult.Version < UCONNECTOR_VERSION)) {
                _log.ErrorFormat("License invalid: '{0}'.", authenticationResult.LicenseStatus);

                // Skipped for KeyMissing, whose version is only the 1.0 default.
                if(authenticationResult.LicenseStatus != LicenseStatus.KeyMissing)
                    _log.ErrorFormat("Key is for version {0}. uConnector version is {1}.", authenticationResult.Version.ToString(NumberFormatInfo.InvariantInfo), UCONNECTOR_VERSION.ToString(NumberFormatInfo.InvariantInfo));

                _log.ErrorFormat("Please place your 'uConnector.key' in '{0}'.", AppDomain.CurrentDomain.BaseDirectory);

                _log.ErrorFormat("uConnector scheduler paused.");
                valid = false;
            }
            else
                _log.Info("Authenticated license.");

            return valid;
        }
    }
}
