/*
 * Loads every managed .dll and .exe file in one folder into the current AppDomain and skips files
 * whose assembly full name is already loaded. It also registers one AssemblyResolve handler that
 * answers failed binds from assemblies already in the domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UConnector.Config
{
    public class AssemblyLoader
    {
        private static bool _resolveHandlerAdded;

        public void LoadAssembliesFromPath(string path)
        {
            var currentDomain = AppDomain.CurrentDomain;
            // The handler is subscribed once for all calls, and only returns assemblies that are
            // already loaded, such as those brought in by LoadFrom below.
            if (!_resolveHandlerAdded)
            {
                _resolveHandlerAdded = true;
                currentDomain.AssemblyResolve += (sender, eventArgs) =>
                        {
                            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                            // A loaded full name matches if it is the requested name or starts with it
                            // and a comma, so a short name matches only whole; the first match wins,
                            // and null leaves the bind unresolved.
                            return assemblies.FirstOrDefault(x => (x.FullName + ",").StartsWith(eventArgs.Name + ",", StringComparison.OrdinalIgnoreCase));
                        };
            }

            IEnumerable<string> files = Directory.GetFiles(path);
            // The extension check ignores case, so ".DLL" also matches; GetFiles lists only the
            // folder itself, not subfolders.
            IEnumerable<string> dllFiles = files.Where(x => x.EndsWith(".dll", true, System.Globalization.CultureInfo.CurrentCulture)
                                                         || x.EndsWith(".exe", true, System.Globalization.CultureInfo.CurrentCulture));
                
            // The filter is lazy and runs per file during the loop; a file that is not a managed
            // assembly counts as loaded, so it is skipped.
            IEnumerable<string> notLoadedAssemblyFiles = dllFiles.Where(x => !HasLoadedAssembly(x));
            foreach (string assemblyFile in notLoadedAssemblyFiles)
            {
                Assembly.LoadFrom(assemblyFile);
            }
        }

        private static bool HasLoadedAssembly(string assemblyFile)
        {
            // Reads the assembly name from the file without loading it, then compares full names
            // ignoring case.
            AssemblyName assemblyName;
            try
            {
                assemblyName = AssemblyName.GetAssemblyName(assemblyFile);
            }
            catch (BadImageFormatException)
            {
                return true;
            }
            return AppDomain.CurrentDomain.GetAssemblies().Any(x => string.Equals(x.FullName, assemblyName.FullName, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
