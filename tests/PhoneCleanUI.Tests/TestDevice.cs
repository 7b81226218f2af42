using System;
using System.IO;
using System.Threading;
using CalrivioPodLib.IPodDevice.FileSystems;
using IPhoneConnector;
using PhoneCleanUI.DataAccess.BackUpRestore;
using PhoneCleanUI.DataAccess.ManifestMBDB;
using PhoneCleanUI.Utilities;

namespace PhoneCleanUI.Tests
{
    /// <summary>
    /// A device folder (Device.plist, Library/ = HomeDomain, Applications/&lt;id&gt;/ = app containers)
    /// opened as the phone stand-in, with the backup the program takes before a deep clean.
    /// </summary>
    internal sealed class TestDevice : IDisposable
    {
        public readonly string Root;
        public readonly string Serial;
        public readonly ImobiePodLib.IPod Pod;
        private readonly string _productVersion;

        /// <summary>
        /// Version 14.2 unless a test needs an older database layout.
        /// </summary>
        public TestDevice(params string[] apps)
            : this("14.2", apps)
        {
        }

        public TestDevice(string productVersion, string[] apps)
        {
            _productVersion = productVersion;
            // A random serial makes Udid, and so the backup folder named after it, unique to each
            // instance.
            Serial = "UI" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Root = Path.Combine(Path.GetTempPath(), "ui-device-" + Serial);
            Directory.CreateDirectory(Path.Combine(Root, "Media"));
            // Device.plist must exist before the IPhone below opens the folder.
            WritePlist(apps);
            foreach (string app in apps)
                AddFile("Applications/" + app + "/Documents/data.txt", "app data");
            Pod = new ImobiePodLib.IPod(new IPhoneFileSystem { Phone = new IPhone(Root) });
        }

        public string Udid { get { return "udid-" + Serial; } }

        public void WritePlist(params string[] apps)
        {
            string appDict = "";
            foreach (string app in apps)
                appDict += "<key>" + app + "</key><dict><key>CFBundleDisplayName</key><string>" + app + "</string></dict>";
            File.WriteAllText(Path.Combine(Root, "Device.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>"
                + "<key>SerialNumber</key><string>" + Serial + "</string>"
                + "<key>UniqueDeviceID</key><string>" + Udid + "</string>"
                + "<key>DeviceName</key><string>Test Phone</string>"
                + "<key>ProductType</key><string>iPhone10,3</string>"
                + "<key>ProductVersion</key><string>" + _productVersion + "</string>"
                + "<key>Applications</key><dict>" + appDict + "</dict>"
                + "</dict></plist>");
        }

        public string Local(string relative)
        {
            return Path.Combine(Root, relative.Replace('/', Path.DirectorySeparatorChar));
        }

        public void AddFile(string relative, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Local(relative)));
            File.WriteAllText(Local(relative), content);
        }

        public void AddFile(string relative, byte[] content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Local(relative)));
            File.WriteAllBytes(Local(relative), content);
        }

        /// <summary>Runs DeviceBackUp (backup or restore of the backup under the device's id) to its end.</summary>
        public void Run(PipeType pipeType)
        {
            DeviceBackUp backUp = pipeType == PipeType.Restore
                ? new DeviceBackUp(Udid, pipeType, true, Udid) : new DeviceBackUp(Udid, pipeType);
            // The event is created and subscribed before PrepareBackUp, so a completion or error
            // raised during that call is not missed.
            ManualResetEvent done = new ManualResetEvent(false);
            string error = null;
            backUp.ProgressCompleteEvent += () => done.Set();
            // The error is stored before Set, so it is already visible when WaitOne returns.
            backUp.ProgressErrorEvent += (code, parms) => { error = code; done.Set(); };
            backUp.PrepareBackUp();
            // Fails after 30 seconds without an end, or when an error was reported.
            if (!done.WaitOne(30000) || error != null)
                throw new InvalidOperationException(pipeType + " failed: " + error);
        }

        /// <summary>The backup opened the way ConfigureTool opens it after the deep clean's backup.</summary>
        public ConfigureTool OpenBackup()
        {
            ConfigureTool tool = ConfigureTool.CreateInstence();
            tool.FolderName = Udid;
            // The backup lives outside Root under a path made from Udid, so Dispose removes it
            // separately.
            tool.BackupPath = HelperClass.CreateInfoPlistOutPutPath(Udid);
            tool.ManifestData = new ManifestDataManage(Pod, tool.BackupPath, Path.Combine(tool.BackupPath, "Manifest.db"));
            return tool;
        }

        public void Dispose()
        {
            // Pooled SQLite connections can hold files open in the backup or device folder, so the
            // pools are cleared before deleting.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            string backup = HelperClass.CreateInfoPlistOutPutPath(Udid);
            if (Directory.Exists(backup))
                Directory.Delete(backup, true);
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
        }
    }
}
