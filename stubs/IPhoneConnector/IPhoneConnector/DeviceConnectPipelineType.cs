// Stand-in for the phone library's connection pipe of a device (a device folder counts as USB).
namespace IPhoneConnector
{
    public enum DeviceConnectPipelineType
    {
        USB,
        WIFI,
        OTALock
    }
}
