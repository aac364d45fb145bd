using System.IO;

namespace UConnector.IO
{
    /// <summary>
    /// A file with its content, as received or to be sent.
    /// </summary>
    public class WorkFile
    {
        private readonly Stream _Stream;

        public WorkFile(Stream stream, string name, string directory)
        {
            _Stream = stream;
            Name = name;
            Directory = directory;
        }

        /// <summary>
        /// The content from its start, so that each reader gets all of it.
        /// </summary>
        public Stream Stream
        {
            get
            {
                _Stream.Position = 0;
                return _Stream;
            }
        }

        public string Name { get; private set; }

        public string Directory { get; private set; }
    }
}
