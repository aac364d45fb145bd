/*
 * Finds operation configuration files on disk and loads each one into an OperationSectionItem that
 * pairs the file with its parsed section. The obsolete path takes its directories from the
 * uConnector taskPaths setting and reads only the top level of each directory. The current path
 * walks one root directory recursively and loads the assemblies found in each directory before
 * reading its files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UConnector.Config.Configuration;
using UConnector.Extensions;
using UConnector.Helpers;

namespace UConnector.Config
{
    public class OperationConfigurationReader
    {
        private readonly AssemblyLoader _assemblyLoader;

        public OperationConfigurationReader()
        {
            _assemblyLoader = new AssemblyLoader();
        }

        /// <summary>
        /// Finds and loads all operation configurations.
        /// </summary>
        /// <returns>OperationSections.</returns>
        [Obsolete("Use ReadOperationSectionItems instead.")]
        public IEnumerable<OperationSectionItem> GetOperationConfigurations()
        {
            var paths = UConnectorSection.Instance.TaskPaths;

            // With no task paths configured, nothing can be searched, so this fails early.
            if(paths.Count == 0)
            {
                throw new NullReferenceException("uConnector/taskPaths don't contains any elements");
            }

            var result = new List<FileInfo>();
            var configurationPaths = new List<string>();

            var directoryHelper = new DirectoryHelper(paths.Cast<PathElement>().Select(a=>a.Path));
            // Paths are reduced to unique directories so the same folder is not scanned twice.
            var uniqueDirectories = directoryHelper.GetUniqueDirectoryInfos();
            configurationPaths.AddRange(uniqueDirectories.Select(dir => dir.FullName));

            // GetFiles with only a pattern searches just this directory level, not its subfolders.
            uniqueDirectories.Select(dir => dir.GetFiles("*.config"))
                .SelectMany(x => x).ToList().ForEach(result.Add);

            // Finding no files is an error here. ReadOperationSectionItems returns an empty list
            // in that case instead.
            if(!result.Any())
            {
                throw new Exception(string.Format("There are no configuration files in: {0}", string.Join(",", configurationPaths)));
            }

            var retval = new List<OperationSectionItem>();
            var sectionService = new OperationSectionService();
            foreach (var r in result)
            {
                OperationSection conf = sectionService.LoadSection(r);
                var opsItem = new OperationSectionItem(r, conf);
                retval.Add(opsItem);
            }

            return retval;
        }

        public IEnumerable<OperationSectionItem> ReadOperationSectionItems(string path)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            // Relative paths are resolved to absolute ones before checking, so the same path is
            // used for the check and the scan.
            if (!Directory.Exists(path.ToAbsolutePath()))
            {
                throw new IOException(string.Format("The path {0} does not exist.", path));
            }

            var result = new List<FileInfo>();
            
            var configurationDirectory = new DirectoryInfo(path.ToAbsolutePath());            
            
            result.AddRange(RecursiveGetOperationsConfiguration(configurationDirectory));

            var retval = new List<OperationSectionItem>();
            var sectionService = new OperationSectionService();
            foreach (var r in result)
            {
                OperationSection conf = sectionService.LoadSection(r);
                var opsItem = new OperationSectionItem(r, conf);
                retval.Add(opsItem); 
            }

            return retval;
        }

        private IList<FileInfo> RecursiveGetOperationsConfiguration(DirectoryInfo configurationDirectory)
        {
            var result = new List<FileInfo>();
            // Assemblies are loaded before this directory's configs and before its subdirectories,
            // so parents load first. For example, root/a is loaded before root/a/b.
            _assemblyLoader.LoadAssembliesFromPath(configurationDirectory.FullName);
            result.AddRange(configurationDirectory.GetFiles("*.config"));

            // Subdirectories whose names end in ".disabled" are skipped with everything beneath
            // them.
            foreach (var subDir in configurationDirectory.GetDirectories().Where(x => !x.Name.EndsWith(".disabled")))
            {
                result.AddRange(RecursiveGetOperationsConfiguration(subDir));
            }
            return result;
        }
    }
}
