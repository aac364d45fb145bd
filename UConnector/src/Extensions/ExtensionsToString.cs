using System;
using System.IO;

namespace UConnector.Extensions
{
    public static class ExtensionsToString
    {
        /// <summary>
        /// A relative path is taken from the program's folder.
        /// </summary>
        public static string ToAbsolutePath(this string input)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, input));
        }
    }
}
