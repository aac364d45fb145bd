/*
 * Tests of the configuration side. They read operation config files out of folders, set and check
 * options on an operation's cogs, write a section back through OperationSectionService, resolve
 * operation assemblies, and swap in the machine's connection string. Each test builds its own
 * folder with OperationFolder, compiles an operation assembly into it and writes config files that
 * name the compiled type, so everything runs on real files.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using UConnector.Config;
using UConnector.Config.Configuration;
using UConnector.Config.Exceptions;
using UConnector.Extensions;
using UConnector.Server;
using Xunit;

namespace UConnector.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ReaderLoadsTheDllsAndConfigsOfAFolderAndItsSubfoldersButNotDisabledOnes()
        {
            var root = OperationFolder.Create("Read");
            var type = OperationFolder.Compile(Path.Combine(root, "sub"), "ReadOps");
            OperationFolder.WriteConfig(root, "first", type);
            OperationFolder.WriteConfig(Path.Combine(root, "sub"), "second", type, enabled: false);
            // This config sits in a folder ending in .disabled and names a type that does not
            // exist; only the first two configs are expected, so this folder must not be read.
            OperationFolder.WriteConfig(Path.Combine(root, "old.disabled"), "third", "Missing.Type, Missing");
            // A .dll file that is not an assembly lies in the folder, and reading must still
            // succeed.
            File.WriteAllText(Path.Combine(root, "native.dll"), "not an assembly");

            var items = new OperationConfigurationReader().ReadOperationSectionItems(root).ToList();

            // Root configs come before subfolder ones, and a config with enabled false is still
            // returned, marked not enabled, rather than dropped.
            Assert.Equal(new[] { "first", "second" }, items.Select(x => x.Section.Name));
            Assert.Equal(new[] { true, false }, items.Select(x => x.Section.Enabled));
            Assert.Equal("Ops.ConfiguredOperation", items[0].Section.Type.FullName);
            Assert.Equal("0/1 * * * * ?", items[1].Section.CronSchedules.Cast<CronScheduleElement>().Single().Cron);
            // Path is the config file's own full path inside the subfolder.
            Assert.Equal(Path.Combine(root, "sub", "second.config"), items[1].Path.FullName);
        }

        [Fact]
        public void ObsoleteReaderReadsEachTaskPathOnce()
        {
            // The test config names Tasks twice, once as Tasks/.
            OperationFolder.WriteConfig("Tasks".ToAbsolutePath(), "task", "UConnector.Tests.BatchOperation, UConnector.Tests");

            // Single fails if the two spellings of Tasks cause the folder to be read twice.
            Assert.Equal("task", new OperationConfigurationReader().GetOperationConfigurations().Single().Section.Name);
        }

        [Fact]
        public void OptionsOfTheFileAreSetOnTheirConfigurablesAndRequiredOnesAreChecked()
        {
            var root = OperationFolder.Create("Options");
            var type = OperationFolder.Compile(root, "OptionOps");
            // Unit is given with isUsed false, so it must stay unset, while "friday" is expected
            // to become DayOfWeek.Friday.
            OperationFolder.WriteConfig(root, "options", type,
                "<option name=\"Factor\" value=\"4\" /><option name=\"Day\" value=\"friday\" /><option name=\"Unit\" value=\"kg\" isUsed=\"false\" />");
            var section = new OperationConfigurationReader().ReadOperationSectionItems(root).Single().Section;
            var operation = ObjectFactory.CreateOperation(section.Type);

            operation.SetConfiguration(section.GetConfiguration());

            var multiply = OperationTests.Cog<Multiply>(operation);
            // Numbers gets no option and keeps its Count of 2.
            Assert.Equal(new object[] { 2, 4, DayOfWeek.Friday, null }, new object[] { OperationTests.Cog<Numbers>(operation).Count, multiply.Factor, multiply.Day, multiply.Unit });
            // Unit is left unset, so validation throws and names both the conf name and the
            // property.
            var exception = Assert.Throws<ConnectorConfigurationException>(() => operation.ValidateConfiguration());
            Assert.Contains("conf name 'multiply', Property: 'Unit'", exception.Message);
        }

        [Fact]
        public void MissingOptionsAreAddedUnusedAndTheFileIsWrittenBackWhole()
        {
            // The test relies on the running configuration having AddMissingOperationOptions
            // turned on.
            Assert.True(UConnectorSection.Instance.AddMissingOperationOptions);
            var root = OperationFolder.Create("Missing");
            var type = OperationFolder.Compile(root, "MissingOps");
            var file = OperationFolder.WriteConfig(root, "missing", type, "<option name=\"Factor\" value=\"4\" />");
            // An appSettings section is added by hand, so the save can be checked for keeping the
            // rest of the file.
            File.WriteAllText(file.FullName, File.ReadAllText(file.FullName).Replace("</configuration>", "<appSettings><add key=\"kept\" value=\"yes\" /></appSettings></configuration>"));
            var section = new OperationConfigurationReader().ReadOperationSectionItems(root).Single().Section;

            section.AddMissingConfigurationOptions(ObjectFactory.CreateOperation(section.Type));
            // The section is saved through the Configuration it was read with, not by building a
            // new file.
            new OperationSectionService().SaveSection(file, section);

            Assert.Contains("<add key=\"kept\" value=\"yes\" />", File.ReadAllText(file.FullName));
            var saved = new OperationSectionService().LoadSection(file);
            Assert.Equal(new object[] { "missing", "Ops.ConfiguredOperation", "everySecond" },
                new object[] { saved.Name, saved.Type.FullName, saved.CronSchedules.Cast<CronScheduleElement>().Single().Name });
            // Every config of the operation gets an element, in this order, even those with no
            // options in the file.
            Assert.Equal(new[] { "numbers", "multiply", "collector" }, saved.Configs.Cast<ConfigElement>().Select(x => x.Name));
            var options = saved.Configs.Cast<ConfigElement>().ToDictionary(x => x.Name, x => x.Options.Cast<OptionElement>().ToDictionary(o => o.Name));
            Assert.Equal("4", options["multiply"]["Factor"].Value);
            // The option given in the file stays used, while an added one comes back unused.
            Assert.True(options["multiply"]["Factor"].IsUsed);
            Assert.False(options["multiply"]["Unit"].IsUsed);
            Assert.Equal(new[] { "Count" }, options["numbers"].Keys);
            Assert.Equal(new[] { "Meta" }, options["collector"].Keys);
        }

        [Fact]
        public void AssembliesAreFoundInAssemblyPathsAndLoadedOnesByName()
        {
            // The assembly is compiled into the Libraries folder under the program folder, where
            // the resolver is expected to look.
            OperationFolder.Compile("Libraries".ToAbsolutePath(), "ResolvedOps");
            var resolve = typeof(Program).GetMethod("CurrentDomainAssemblyResolve", BindingFlags.NonPublic | BindingFlags.Static);
            // The private handler is invoked directly by reflection with a full assembly name, as
            // the AssemblyResolve event would invoke it.
            var found = (Assembly)resolve.Invoke(null, new object[] { null, new ResolveEventArgs("ResolvedOps, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null") });
            Assert.Equal("ResolvedOps", found.GetName().Name);

            var folder = OperationFolder.Create("Loaded");
            var type = OperationFolder.Compile(folder, "LoadedOps");
            new AssemblyLoader().LoadAssembliesFromPath(folder);
            Assert.NotNull(Type.GetType(type));
        }

        [Fact]
        public void SettingsHelperPutsTheMachinesConnectionStringInPlaceOfZenvaLix()
        {
            var config = Path.Combine(OperationFolder.Create("Settings"), "app.config");
            File.WriteAllText(config, $@"<configuration><connectionStrings>
                <add name=""ZenvaLix"" connectionString=""Server=shared"" />
                <add name=""{Environment.MachineName}"" connectionString=""Server=this machine"" />
                </connectionStrings></configuration>");
            // A separate AppDomain has its own configuration file and its own singletons, so the
            // test can supply its own connection strings without touching the test run's config.
            var domain = AppDomain.CreateDomain("settings", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // DoCallBack takes a static method that returns nothing, so the result comes back
                // through the domain's data.
                domain.DoCallBack(InitSettings);
                Assert.Equal("Server=this machine", domain.GetData("ZenvaLix"));
            }
            finally
            {
                // Unloading in finally also removes the domain when an assertion fails.
                AppDomain.Unload(domain);
            }
        }

        private static void InitSettings()
        {
            SettingsHelper.Instance.Init();
            AppDomain.CurrentDomain.SetData("ZenvaLix", ConfigurationManager.ConnectionStrings["ZenvaLix"].ConnectionString);
        }
    }
}
