// Stand-in for the older media library's name of the device backup (CalrivioPodLib's DeviceBackUp).
namespace ImobiePodLib.Parsers.Backup
{
    public class DeviceBackUp : CalrivioPodLib.Parsers.Backup.DeviceBackUp
    {
        public DeviceBackUp(string deviceId, CalrivioPodLib.Parsers.Backup.PipeType pipeType)
            : base(deviceId, pipeType)
        {
        }
    }
}
