/*
 * Entry point that hosts the service through Topshelf. It hooks assembly resolution, initializes
 * settings, then builds a host that constructs a ShelvedService and forwards start, stop, pause
 * and continue to it. Assemblies the runtime cannot find are looked up in the configured assembly
 * paths. Any exception escaping setup or the host run is logged, and Main then returns.
 */
using System;
using System.IO;
using System.Reflection;
using Common.Logging;
using Topshelf;
using UConnector.Config.Configuration;
using UConnector.Extensions;

namespace UConnector.Server {
    public class Program {
        static ILog _log = LogManager.GetCurrentClassLogger();

        private static void Main(string[] args) {
            try {
                _log.Info("uConnector starting ...");

                _log.Info("Setting AssemblyResolve event handler.");
                // Hooked before settings init and host setup, so assemblies loaded during those
                // steps can already be found in the configured paths.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainAssemblyResolve;

                _log.Info("Calling SettingsHelper.Instance.Init().");
                SettingsHelper.Instance.Init();

                _log.Info("Setting up the HostFactory.");
                var host = HostFactory.New(cfg => {
                                               cfg.SetDisplayName("uConnector");
                                               cfg.SetDescription("uConnector integration platform");
                                               cfg.SetServiceName("uConnector");

                                               cfg.RunAsLocalSystem();

                                               cfg.Service<IShelvedService>(a => {
                                                                            	a.WhenStarted(x => x.Start());
                                                                            	a.WhenStopped(x => x.Stop());
                                                                            	a.WhenPaused(x => x.Pause());
                                                                            	a.WhenContinued(x => x.Continue());
                                                                            	a.ConstructUsing(x => new ShelvedService());
                                                                            });
                                           });

                _log.Info("Calling host.Run().");
                host.Run();
            }
            catch (Exception ex) {
                _log.Error("Exception was caught in Main()", ex);
            }
        }

        private static Assembly CurrentDomainAssemblyResolve(object sender, ResolveEventArgs args) {
            var section = UConnectorSection.Instance;
            foreach (PathElement element in section.AssemblyPaths) {
                var filename = Path.Combine(element.Path.ToAbsolutePath(), new AssemblyName(args.Name).Name);

                var fileInfo = new FileInfo(filename + ".dll");
                if (fileInfo.Exists) return Assembly.LoadFrom(fileInfo.FullName);

                fileInfo = new FileInfo(filename + ".exe");
                if (fileInfo.Exists) return Assembly.LoadFrom(fileInfo.FullName);
            }

            return null;
        }
    }
}
