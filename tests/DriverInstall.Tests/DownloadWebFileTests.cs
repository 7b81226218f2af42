using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DriverInstall.Utilities;
using Xunit;

namespace DriverInstall.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own server, port and
    /// folder, all released in Dispose.
    /// </summary>
    public class DownloadWebFileTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "DriverInstallTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The size is 3 MB plus 123 bytes, i.e. 3145851 bytes. That is 3.0001 MB, which the last
        /// progress message shows as "3.00".
        /// </summary>
        private readonly byte[] content = new byte[3 * 1048576 + 123];

        public DownloadWebFileTests()
        {
            // The fixed seed gives the same content on every run.
            new Random(7).NextBytes(content);
            Directory.CreateDirectory(folder);
            // Port 0 lets the system pick a free port. The probe is stopped so HttpListener can
            // bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with "/".
            baseUrl = "http://localhost:" + port + "/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and the thread then ends.
                try { context = listener.GetContext(); } catch { return; }
                if (context.Request.Url.AbsolutePath == "/DriverSetup.exe")
                {
                    context.Response.ContentLength64 = content.Length;
                    context.Response.OutputStream.Write(content, 0, content.Length);
                }
                else
                {
                    // Any other path gets a 404, which the missing-file test relies on.
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        [Fact]
        public void DownloadsFileWithProgressAndCompletion()
        {
            DownloadWebFile downloader = new DownloadWebFile();
            List<double> values = new List<double>();
            List<string> messages = new List<string>();
            List<long> rates = new List<long>();
            List<Tuple<bool, bool, string>> completed = new List<Tuple<bool, bool, string>>();
            downloader.progressValue += v => { lock (values) values.Add(v); };
            downloader.progressMessage += m => { lock (messages) messages.Add(m); };
            downloader.progressRate += r => { lock (rates) rates.Add(r); };
            downloader.progressCompleted += (c, d, p) => completed.Add(Tuple.Create(c, d, p));
            string filePath = Path.Combine(folder, "DriverSetup.exe");

            Assert.True(downloader.DownlodToPC(filePath, baseUrl + "DriverSetup.exe"));

            Assert.Equal(content, File.ReadAllBytes(filePath));
            // Progress runs from 0 to 100, and the rate reported last is 0.
            Assert.Equal(0d, values[0]);
            Assert.Equal(100d, values[values.Count - 1]);
            Assert.Equal("3.00 /3.00 ", messages[messages.Count - 1]);
            Assert.Equal(0L, rates[rates.Count - 1]);
            // Success is reported once, as (true, true, path). A 404 is reported as (false, false,
            // path).
            Assert.Equal(Tuple.Create(true, true, filePath), Assert.Single(completed));
        }

        [Fact]
        public void SecondDownloadToTheSamePathGivesTheWholeFileAgain()
        {
            DownloadWebFile downloader = new DownloadWebFile();
            string filePath = Path.Combine(folder, "DriverSetup.exe");

            Assert.True(downloader.DownlodToPC(filePath, baseUrl + "DriverSetup.exe"));
            // The second download replaces the first file rather than adding to it.
            Assert.True(downloader.DownlodToPC(filePath, baseUrl + "DriverSetup.exe"));

            Assert.Equal(content, File.ReadAllBytes(filePath));
        }

        [Fact]
        public void MissingFileFailsTheCheckAndWritesNothing()
        {
            DownloadWebFile downloader = new DownloadWebFile();
            List<Tuple<bool, bool, string>> completed = new List<Tuple<bool, bool, string>>();
            downloader.progressCompleted += (c, d, p) => completed.Add(Tuple.Create(c, d, p));
            string filePath = Path.Combine(folder, "Missing.exe");

            Assert.False(downloader.DownlodToPC(filePath, baseUrl + "Missing.exe"));

            Assert.Equal(Tuple.Create(false, false, filePath), Assert.Single(completed));
            // A failed check leaves no file behind.
            Assert.False(File.Exists(filePath));
        }

        public void Dispose()
        {
            listener.Close();
            Directory.Delete(folder, true);
        }
    }
}
