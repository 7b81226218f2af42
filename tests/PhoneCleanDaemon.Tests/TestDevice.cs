using System;
using System.IO;
using IPhoneConnector;
using ToolsHelper.RegisterInfo;

namespace PhoneCleanDaemon.Tests
{
    /// <summary>
    /// A phone as the stand-in keeps it: a temp folder with Device.plist, Media/, app containers and
    /// CrashReporter/. The daemon's data folder (%APPDATA%/SilentCleanServer) goes to a temp folder too.
    /// </summary>
    internal sealed class TestDevice : IDisposable
    {
        public TestDevice(string apps)
        {
            // "SN" plus ten uppercase hex digits, e.g. "SN3F2A9C01BE", unique per device, so data
            // folders named by serial never meet.
            this.Serial = "SN" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper();
            this.Root = Path.Combine(Path.GetTempPath(), "daemon-" + Guid.NewGuid().ToString("N"));
            this.AppData = Path.Combine(this.Root, "appdata");
            // XDG_CONFIG_HOME is process-wide and must be set before anything reads the app data
            // path. It points inside Root, so Dispose removes it too.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.AppData);
            SoftwareInfo.ProgramAppName = "SilentCleanServer";
            // Media exists even when a test adds no file.
            Directory.CreateDirectory(Path.Combine(this.Root, "Media"));
            File.WriteAllText(Path.Combine(this.Root, "Device.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>"
                + "<key>SerialNumber</key><string>" + this.Serial + "</string>"
                + "<key>DeviceName</key><string>Test Phone</string>"
                + "<key>ProductVersion</key><string>8.1</string>"
                + "<key>Applications</key><dict>" + apps + "</dict>"
                + "</dict></plist>");
            this.Phone = new IPhone(this.Root);
        }

        public string Serial { get; private set; }
        public string Root { get; private set; }
        public string AppData { get; private set; }
        public IPhone Phone { get; private set; }

        public string Add(string relative, int size)
        {
            // Callers write paths with '/'; they are converted to the local separator.
            string path = Path.Combine(this.Root, relative.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Only the size matters, so the content is zeros.
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        public void Dispose()
        {
            // A test may already have removed Root.
            if (Directory.Exists(this.Root))
                Directory.Delete(this.Root, true);
        }
    }
}
