/*
 * Builds the on-disk inputs for the server tests: a uniquely named folder under the test base
 * directory, a DLL compiled at run time that holds an operation type, and an XML config file that
 * names that type. Compile returns the type name that WriteConfig then writes into the config, so
 * the two are called in that order against the same folder.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;

namespace UConnector.Tests
{
    // Makes the folders, operation DLLs and operation config files that the server reads.
    internal static class OperationFolder
    {
        public static string Create(string name)
        {
            // The GUID suffix in "N" form gives each call its own folder, so repeated runs do not
            // share files.
            return Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + "-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        // Compiles Ops.ConfiguredOperation (Numbers, Multiply, Collector, named as their confs) into folder/assemblyName.dll.
        public static string Compile(string folder, string assemblyName)
        {
            const string source = @"using UConnector; using UConnector.Api.V1; using UConnector.Tests;
            namespace Ops {
                public class ConfiguredOperation : Operation {
                    protected override IOperation BuildOperation() {
                        return FluentOperationBuilder.Receive<Numbers>().WithConfiguration(""numbers"")
                            .Transform<Multiply>().WithConfiguration(""multiply"")
                            .Send<Collector>().WithConfiguration(""collector"").ToOperation();
                    }
                }
            }";
            // The compiled code uses types from the program's assembly and from this test assembly
            // (Numbers, Multiply, Collector), so both locations are referenced.
            var parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll", typeof(Operation).Assembly.Location, typeof(Numbers).Assembly.Location })
            {
                OutputAssembly = Path.Combine(Directory.CreateDirectory(folder).FullName, assemblyName + ".dll")
            };
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            // Only the first compiler error is carried in the thrown exception.
            if (result.Errors.HasErrors) throw new Exception(result.Errors[0].ToString());
            // An assembly-qualified name such as "Ops.ConfiguredOperation, ScheduledOps", in the
            // form a config's type attribute takes.
            return "Ops.ConfiguredOperation, " + assemblyName;
        }

        public static FileInfo WriteConfig(string folder, string name, string type, string options = "", bool enabled = true)
        {
            var path = Path.Combine(Directory.CreateDirectory(folder).FullName, name + ".config");
            // bool.ToString gives "True" or "False", so it is lowered for XML. The options text
            // goes in unescaped inside the multiply conf and must be a well-formed fragment.
            // Numbers is fixed to Count 2, and the one cron schedule fires every second.
            File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""operation"" type=""UConnector.Config.Configuration.OperationSection, UConnector"" />
  </configSections>
  <operation name=""{name}"" enabled=""{enabled.ToString().ToLower()}"" type=""{type}"">
    <confs>
      <conf name=""numbers""><options><option name=""Count"" value=""2"" /></options></conf>
      <conf name=""multiply""><options>{options}</options></conf>
    </confs>
    <cronSchedules>
      <cronSchedule name=""everySecond"" cron=""0/1 * * * * ?"" />
    </cronSchedules>
  </operation>
</configuration>");
            return new FileInfo(path);
        }
    }
}
