/*
 * Runs the Ftp adapter against a real FTP server started by the FtpServer fixture, which xUnit
 * creates once for the test class and disposes after it. The tests check receiving with a pattern,
 * skip, take and delete, sending with a failing upload, and a whole operation that moves files
 * between server folders and persists the received ones. Each test works in its own folder under
 * the server root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FtpLib;
using UConnector.Api.V1;
using UConnector.Config;
using UConnector.IO;
using Xunit;
using FtpAdapter = UConnector.Net.Ftp.Ftp;

namespace UConnector.Tests
{
    // A local FTP server (Debian's python3-pyftpdlib) on 127.0.0.1 and a free port, serving a new folder.
    public sealed class FtpServer : IDisposable
    {
        private readonly Process _process;

        public FtpServer()
        {
            Root = OperationFolder.Create("Ftp");
            // Binding port 0 lets the system pick a free port; the listener is stopped again so
            // the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // -w grants write access, -u and -P set the single login, and -d serves the new
            // folder.
            _process = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {Port} -w -u tester -P secret -d {Root}") { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is read and dropped, so a full pipe can never block the server.
            _process.ErrorDataReceived += (sender, e) => { };
            _process.BeginErrorReadLine();
            // A TCP connect is tried every 100 ms until it succeeds. The loop gives up once the
            // process has exited or 10 seconds have passed.
            for (var watch = Stopwatch.StartNew(); ; Thread.Sleep(100))
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { if (_process.HasExited || watch.ElapsedMilliseconds > 10000) throw new Exception("The FTP server did not start."); }
            }
        }

        public string Root { get; private set; }
        public int Port { get; private set; }

        public string Folder(string name, params string[] files)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
            foreach (var file in files) File.WriteAllText(Path.Combine(folder, file), "content of " + file);
            return folder;
        }

        public List<Option> Options(string directory)
        {
            // The option names match the adapter's properties, and Directory is relative to the
            // server root.
            return new List<Option> { new Option("Hostname", "127.0.0.1", Required.Notset), new Option("Port", Port.ToString(), Required.Notset),
                new Option("Username", "tester", Required.Notset), new Option("Password", "secret", Required.Notset), new Option("Directory", directory, Required.Notset) };
        }

        public void Dispose()
        {
            _process.Kill();
            _process.WaitForExit();
        }
    }

    public class FtpOperation : Operation
    {
        protected override IOperation BuildOperation()
        {
            // "source" and "target" are the config names that the test's option dictionary fills.
            return FluentOperationBuilder.Receive<FtpAdapter>().WithConfiguration("source").Send<FtpAdapter>().WithConfiguration("target").ToOperation();
        }
    }

    public class FtpTests : IClassFixture<FtpServer>
    {
        private readonly FtpServer _server;

        public FtpTests(FtpServer server)
        {
            _server = server;
        }

        /// <summary>
        /// The WorkFile's Stream is rewound to its start, so the whole content is read.
        /// </summary>
        private static string Read(WorkFile file)
        {
            return new StreamReader(file.Stream).ReadToEnd();
        }

        [Fact]
        public void ReceiveDownloadsTheMatchingFilesAfterSkipUpToTakeAndRemovesThemFromTheServer()
        {
            var folder = _server.Folder("receive", "a.txt", "b.txt", "c.log", "d.txt");
            // *.txt matches a, b and d; skipping one and taking one leaves b.txt, so b.txt is the
            // only file downloaded and deleted, and a, c and d stay on the server.
            var ftp = new FtpAdapter { DeleteFile = true, Pattern = "*.txt", Skip = 1, Take = 1 };
            ftp.SetOptions(_server.Options("receive"));

            var files = ftp.Receive().ToList();

            Assert.Equal(new[] { "b.txt" }, files.Select(x => x.Name));
            Assert.Equal("content of b.txt", Read(files[0]));
            Assert.Equal(new[] { "a.txt", "c.log", "d.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x));
        }

        [Fact]
        public void SendUploadsEachFileWholeAndFailsOnAFailedUpload()
        {
            var folder = _server.Folder("send");
            var ftp = new FtpAdapter();
            ftp.SetOptions(_server.Options("send"));
            // 200,000 characters, so the check below shows whether the whole file arrived.
            var content = string.Concat(Enumerable.Repeat("0123456789", 20000));

            // The second file's folder does not exist on the server, so its upload fails and Send
            // throws; the first file is already uploaded and stays.
            Assert.Throws<FtpException>(() => ftp.Send(new[] { "big.txt", "missing/x.txt" }.Select(name => new WorkFile(new MemoryStream(Encoding.UTF8.GetBytes(content)), name, "here")).ToList()));

            Assert.Equal(new[] { "big.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Assert.Equal(content, File.ReadAllText(Path.Combine(folder, "big.txt")));
        }

        [Fact]
        public void AnOperationMovesFilesFromOneDirectoryToAnotherAndPersistsThem()
        {
            // The prefix keeps this run's files apart from those of other runs in the shared
            // Persisted folder.
            var prefix = Guid.NewGuid().ToString("N");
            var source = _server.Folder("from", prefix + "1.txt", prefix + "2.txt");
            var target = _server.Folder("to");

            OperationTests.Run(typeof(FtpOperation), operation => operation.SetConfiguration(new Dictionary<string, List<Option>> {
                { "source", _server.Options("from") }, { "target", _server.Options("to") } }));

            Assert.Empty(Directory.GetFiles(source));
            Assert.Equal("content of " + prefix + "2.txt", File.ReadAllText(Path.Combine(target, prefix + "2.txt")));
            Assert.Equal(2, Directory.GetFiles(target).Length);
            // The search runs through all subdirectories because each persisted receive gets its
            // own new dated directory.
            var persisted = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Persisted"), prefix + "*", SearchOption.AllDirectories);
            Assert.Equal("content of " + prefix + "1.txt", File.ReadAllText(persisted.OrderBy(x => x).First()));
        }
    }
}
