/*
 * Stand-in for the FtpLib client library, which no package registry serves: a small FTP client
 * with only the members that the Ftp adapter calls, doing each transfer through the framework's
 * FtpWebRequest.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace FtpLib
{
    public class FtpException : Exception
    {
        public FtpException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class FtpFileInfo
    {
        public FtpFileInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class FtpConnection : IDisposable
    {
        private readonly string _Host;
        private readonly int _Port;
        private readonly NetworkCredential _Credential;
        private string _Directory = "";

        public FtpConnection(string host, int port, string username, string password)
        {
            _Host = host;
            _Port = port;
            _Credential = new NetworkCredential(username, password ?? "");
        }

        /// <summary>
        /// Each command opens its own connection, so there is nothing to open ahead.
        /// </summary>
        public void Open()
        {
        }

        /// <summary>
        /// Checks the credentials with the server.
        /// </summary>
        public void Login()
        {
            Execute("", WebRequestMethods.Ftp.PrintWorkingDirectory, null);
        }

        public void SetCurrentDirectory(string directory)
        {
            _Directory = directory.Trim('/');
        }

        /// <summary>
        /// The files of the current directory whose names match the pattern, with * and ? as wildcards.
        /// </summary>
        public FtpFileInfo[] GetFiles(string pattern)
        {
            var mask = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            string listing = null;
            Execute("", WebRequestMethods.Ftp.ListDirectory, response =>
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        listing = reader.ReadToEnd();
                    }
                });
            return listing.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Path.GetFileName)
                .Where(x => mask.IsMatch(x))
                .Select(x => new FtpFileInfo(x))
                .ToArray();
        }

        public void GetFile(string remoteFile, string localFile, bool failIfExists)
        {
            if (failIfExists && File.Exists(localFile))
            {
                throw new FtpException(string.Format("The file {0} exists.", localFile), null);
            }
            Execute(remoteFile, WebRequestMethods.Ftp.DownloadFile, response =>
                {
                    using (var file = File.Create(localFile))
                    {
                        response.GetResponseStream().CopyTo(file);
                    }
                });
        }

        public void PutFile(string localFile, string remoteFile)
        {
            Execute(remoteFile, WebRequestMethods.Ftp.UploadFile, null, localFile);
        }

        public void RemoveFile(string remoteFile)
        {
            Execute(remoteFile, WebRequestMethods.Ftp.DeleteFile, null);
        }

        /// <summary>
        /// Empty in this stub, because nothing stays open between commands. The FtpLib class closes
        /// its WinInet connection and session handles here.
        /// </summary>
        public void Dispose()
        {
        }

        private void Execute(string file, string method, Action<FtpWebResponse> read, string upload = null)
        {
            var path = string.Join("/", new[] { _Directory, file }.Where(x => x != ""));
            var request = (FtpWebRequest)WebRequest.Create(string.Format("ftp://{0}:{1}/{2}", _Host, _Port, path));
            request.Method = method;
            request.Credentials = _Credential;
            request.UseBinary = true;
            try
            {
                if (upload != null)
                {
                    using (var stream = request.GetRequestStream())
                    using (var local = File.OpenRead(upload))
                    {
                        local.CopyTo(stream);
                    }
                }
                using (var response = (FtpWebResponse)request.GetResponse())
                {
                    read?.Invoke(response);
                }
            }
            catch (WebException e)
            {
                throw new FtpException(string.Format("{0} {1} failed: {2}", method, path, e.Message), e);
            }
        }
    }
}
