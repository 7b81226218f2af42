// Stand-in for the phone library's older name of the connection kinds, compared with IPhone.ConnDeviceType.
namespace IPhoneConnector
{
    public static class ConnDeviceType
    {
        public const DeviceConnectPipelineType USB = DeviceConnectPipelineType.USB;
        public const DeviceConnectPipelineType WIFI = DeviceConnectPipelineType.WIFI;
        public const DeviceConnectPipelineType OTALock = DeviceConnectPipelineType.OTALock;
    }
}
