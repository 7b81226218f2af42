// Stand-in for the phone library's device facts (lockdown values), read from the device folder's plist.
namespace IPhoneConnector
{
    public class DeviceBaseInfo
    {
        public string DeviceName { get; set; }
        public string DeviceClass { get; set; }
        public string DeviceUuid { get; set; }
        public string SerialNumber { get; set; }
        public string ProductType { get; set; }
        public string ProductVersion { get; set; }
        public long TimeZoneOffset { get; set; }
        public long TotalDiskCapacity { get; set; }
        public long TotalDataCapacity { get; set; }
        public long TotalDataAvailable { get; set; }
        public long TotalSystemCapacity { get; set; }
        public long TotalSystemAvailable { get; set; }
        public long MobileApplicationUsage { get; set; }
    }
}
