/*
 * Moves WorkFile streams to and from one directory on an FTP server. Send stages each file as a
 * local temp file and uploads it under the WorkFile's name. Receive lists remote files matching
 * Pattern, takes a Skip/Take window of them, and downloads each one into an in-memory WorkFile. It
 * also removes each file it downloads from the server. Both methods open their own connection, log
 * in and change directory before any transfer, and close the connection when they finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UConnector.IO;
using UConnector.Framework;
using UConnector.Config;
using Common.Logging;
using FtpLib;

namespace UConnector.Net.Ftp
{
    public class Ftp : Configurable, IAdapter<IEnumerable<WorkFile>>, IReceiver, ISender
    {
        private readonly ILog _Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defaults: standard FTP port, every file name matched, no upper limit on files received,
        /// and local temp copies deleted.
        /// </summary>
        public Ftp()
        {
            Port = 21;
            Pattern = "*.*";
            Take = int.MaxValue;
            DeleteFile = true;
        }

        public int Port { set; get; }

        [Required]
        public string Hostname { get; set; }

        [Required]
        public string Username { get; set; }

        public string Password { get; set; }

        [Required]
        public string Directory { get; set; }

        public string Pattern { set; get; }

        public bool DeleteFile { set; get; }

        public int Take { get; set; }

        /// <summary>
        /// Receive applies Skip before Take, both on the order GetFiles returns.
        /// </summary>
        public int Skip { get; set; }

        public void Send(IEnumerable<WorkFile> input)
        {
            using (var client = new FtpConnection(this.Hostname, this.Port, this.Username, this.Password))
            {
                this._Log.Info("Opening connection.");
                client.Open();

                this._Log.Info("Logging in.");
                client.Login();

                this._Log.InfoFormat("Changing directory to: {0}.", this.Directory);
                client.SetCurrentDirectory(this.Directory);

                // All files go over one connection; the first failure ends the loop, so later
                // files are not sent.
                foreach (WorkFile workFile in input)
                {
                    // PutFile takes a local path, so the stream's contents are first copied to a
                    // temp file.
                    var localFile = Path.GetTempFileName();
                    var localFileInfo = new FileInfo(localFile);

                    using (var fs = new FileStream(localFile, FileMode.Create))
                    {
                        workFile.Stream.CopyTo(fs);
                    }

                    try
                    {
                        client.PutFile(localFile, workFile.Name);
                    }
                    catch (FtpException e)
                    {
                        this._Log.Error(string.Format("Could not PutFile: {0}", base.Name), e);
                        // Rethrown after logging so the caller still sees the failure; the finally
                        // block still runs first.
                        throw;
                    }
                    finally
                    {
                        // Runs whether or not the upload succeeded, so a failed upload leaves no
                        // temp file behind unless DeleteFile is false.
                        this.Delete(localFileInfo);
                    }
                }
            }

        }

        /// <summary>
        /// DeleteFile controls only the local temp copies, never files on the server.
        /// </summary>
        private void Delete(FileInfo fileInfo)
        {
            if (this.DeleteFile)
            {
                if (fileInfo.Exists)
                {
                    this._Log.InfoFormat("Deleting file: {0}", fileInfo.FullName);
                    fileInfo.Delete();
                    return;
                }
                this._Log.InfoFormat("Could not delete file: '{0}' bacause it does not exist.", fileInfo.FullName);
                return;
            }
            else
            {
                this._Log.Info(string.Format("Not deleting file: {0} because {1} was false.", fileInfo.FullName, PropertyName.For<Ftp>(a => a.DeleteFile)));
            }
        }

        public IEnumerable<WorkFile> Receive()
        {
            using (var client = new FtpConnection(this.Hostname, this.Port, this.Username, this.Password))
            {

                this._Log.Info("Opening connection.");
                client.Open();

                this._Log.Info("Logging in.");
                client.Login();

                this._Log.InfoFormat("Changing directory to: {0}.", this.Directory);
                client.SetCurrentDirectory(this.Directory);

                this._Log.Info("Retrieving file list from ftp.");
                var files = client.GetFiles(Pattern);
                this._Log.InfoFormat("Found: '{0}' files on the ftp but are only receiving: '{1}' because of the 'Take' property.", files.Length, Take);
                var workFiles = new List<WorkFile>();

                // Example: with 10 files listed, Skip 3 and Take 5 receive the 4th through 8th
                // files.
                foreach (var file in files.Skip(Skip).Take(Take))
                {
                    this._Log.Info("Creating temp file");
                    var localFile = Path.GetTempFileName();
                    var localFileInfo = new FileInfo(localFile);

                    this._Log.InfoFormat("Fetching information to TempFile: {0}.", localFile);
                    client.GetFile(file.Name, localFile, false);

                    // The data is copied into memory so the temp file can be deleted and the
                    // WorkFile stays usable after the connection closes.
                    using (var fs = new FileStream(localFile, FileMode.Open))
                    {
                        var memoryStream = new MemoryStream();

                        this._Log.Info("Copying FileStream to MemoryStream.");
                        fs.CopyTo(memoryStream);

                        var workFile = new WorkFile(memoryStream, file.Name, Directory);

                        workFiles.Add(workFile);
                    }

                    this.Delete(localFileInfo);
                    // The server copy is removed after every download, whatever DeleteFile is set
                    // to; a file whose download throws is left on the server.
                    client.RemoveFile(file.Name);
                }

                // The list is filled completely inside the using block, so the connection is
                // closed by the time the caller reads the results.
                return workFiles;
            }
        }

    }
}
