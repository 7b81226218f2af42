// Stand-in for the media library's session of a device: its local temporary folder.
using System.IO;

namespace CalrivioPodLib
{
    public class PodSession
    {
        public PodSession(string deviceId)
        {
            this.TempFilesPath = Path.Combine(Path.GetTempPath(), "PodSession", deviceId ?? "device");
            Directory.CreateDirectory(this.TempFilesPath);
        }

        public string TempFilesPath { get; private set; }
    }
}
