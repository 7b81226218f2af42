using System;
using System.IO;

namespace Device.Tests
{
    /// <summary>Builds a device folder: Device.plist with the identity and a Media tree.</summary>
    internal sealed class DeviceFolderBuilder : IDisposable
    {
        public DeviceFolderBuilder(string serial)
        {
            // A new GUID-named folder under the temp path keeps parallel tests and leftovers from
            // earlier runs apart.
            this.Root = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(this.Root, "Media"));
            // The serial also builds UniqueDeviceID: serial ABC gives udid-ABC.
            File.WriteAllText(Path.Combine(this.Root, "Device.plist"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<plist version=\"1.0\"><dict>"
                + "<key>SerialNumber</key><string>" + serial + "</string>"
                + "<key>UniqueDeviceID</key><string>udid-" + serial + "</string>"
                + "<key>DeviceName</key><string>Test Phone</string>"
                + "<key>ProductType</key><string>iPhone10,3</string>"
                + "<key>ProductVersion</key><string>14.2</string>"
                + "<key>TotalDataCapacity</key><integer>64000000000</integer>"
                + "<key>TotalDataAvailable</key><integer>12000000000</integer>"
                + "</dict></plist>");
        }

        public string Root { get; private set; }

        public string Media(string relative)
        {
            // Callers write relative paths with '/', so "DCIM/a.jpg" becomes Media\DCIM\a.jpg on
            // Windows.
            return Path.Combine(this.Root, "Media", relative.Replace('/', Path.DirectorySeparatorChar));
        }

        public void AddMediaFile(string relative, string content)
        {
            string path = Media(relative);
            // Parent folders are created here, so nested paths need no setup.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        public void Dispose()
        {
            // The whole tree is removed, and the Exists check lets Dispose run twice.
            if (Directory.Exists(this.Root))
                Directory.Delete(this.Root, true);
        }
    }
}
