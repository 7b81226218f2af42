// Stand-in for the phone's sync agent report of what the device holds (the AssetMetrics message):
// {"Command": "AssetMetrics", "Params": {"Book"|"Media"|"Photo"|"Application": {"_Count", "_PhysicalSize"}}},
// counted from the device folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IPhoneConnector
{
    internal static class AssetMetrics
    {
        public static Dictionary<string, object> Read(IPhone phone)
        {
            DeviceFolder f = phone.Folder;
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "Book", Count(Path.Combine(f.MediaPath, "Books")) },
                { "Media", Count(Path.Combine(f.MediaPath, "iTunes_Control", "Music")) },
                { "Photo", Count(Path.Combine(f.MediaPath, "DCIM")) }
            };
            long appSize = f.Applications.Keys.Select(f.GetAppContainer).Where(Directory.Exists)
                .Sum(c => new DirectoryInfo(c).GetFiles("*", SearchOption.AllDirectories).Sum(x => x.Length));
            parameters["Application"] = new Dictionary<string, object> { { "_Count", (long)f.Applications.Count }, { "_PhysicalSize", appSize } };
            return new Dictionary<string, object> { { "Command", "AssetMetrics" }, { "Params", parameters } };
        }

        private static Dictionary<string, object> Count(string folder)
        {
            FileInfo[] files = Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories) : new FileInfo[0];
            return new Dictionary<string, object> { { "_Count", (long)files.Length }, { "_PhysicalSize", files.Sum(x => x.Length) } };
        }
    }
}
