// Stand-in for the phone library's app entry: one installed app of the device (from the device plist).
namespace IPhoneConnector.Applications
{
    public class ApplicationEntry
    {
        public string AppKey { get; set; }
        public string AppName { get; set; }
        public string Version { get; set; }
        public byte[] AppIcon { get; set; }
    }
}
