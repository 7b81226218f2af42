// Stand-in for the phone library's file entry: one file or folder of the device.
namespace IPhoneConnector
{
    public class IPhoneFileInfo
    {
        public string Name { get; set; }

        /// <summary>Full device path.</summary>
        public string Path { get; set; }

        public long Size { get; set; }

        public FileType Type { get; set; }

        /// <summary>Last change, in seconds since 2001-01-01 (the device's time base).</summary>
        public long LastEdited { get; set; }
    }
}
