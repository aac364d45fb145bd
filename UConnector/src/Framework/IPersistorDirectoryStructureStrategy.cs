/*
 * Contract that, given a base path, returns a path to an empty directory.
 */
namespace UConnector.Framework
{
    public interface IPersistorDirectoryStructureStrategy
    {
        string CreateDirectoryPathToEmptyDirectory(string basePath);
    }
}
