/*
 * Turns a set of path strings into distinct directories.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UConnector.Extensions;

namespace UConnector.Helpers
{
    public class DirectoryHelper
    {
        private readonly IEnumerable<string> _Paths;

        public DirectoryHelper(IEnumerable<string> paths)
        {
            _Paths = paths;
        }

        /// <summary>
        /// The directories of the paths, each once, however the path is written.
        /// </summary>
        public IEnumerable<DirectoryInfo> GetUniqueDirectoryInfos()
        {
            // Each path is made absolute from the program folder and has its trailing separators
            // trimmed, so "Tasks" and "Tasks/" share one full name. The first of each group is
            // kept in first-seen order, with names compared by exact case.
            return _Paths.Select(x => new DirectoryInfo(x.ToAbsolutePath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)))
                .GroupBy(x => x.FullName)
                .Select(x => x.First())
                .ToList();
        }
    }
}
