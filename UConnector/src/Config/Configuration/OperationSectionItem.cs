/*
 * Pairs an OperationSection with the file it came from; the constructor sets both once, and
 * callers can only read them.
 */
using System.IO;

namespace UConnector.Config.Configuration
{
    public class OperationSectionItem
    {
        public OperationSectionItem(FileInfo path, OperationSection section)
        {
            Path = path;
            Section = section;
        }

        public FileInfo Path { get; private set; }
        public OperationSection Section { get; private set; }
    }
}
