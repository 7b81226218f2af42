// Stand-in for the phone library's sync session with the device's sync agent: reports what the
// device holds (asset metrics) and the end of the session. The device folder needs no transfer.
namespace IPhoneConnector.SyncDevices
{
    public class AirSync
    {
        public delegate void SyncAssetMetricsHandler(object assetMetrics);
        public delegate void FileProgressCompleteHandle(string messageId, params object[] parms);

        public event SyncAssetMetricsHandler SyncAssetMetricsEvent;
        public event FileProgressCompleteHandle FileProgressCompleteEvent;

        private readonly IPhone _phone;
        private readonly SyncCtrType _type;

        public AirSync(IPhone phone, SyncCtrType type)
        {
            _phone = phone;
            _type = type;
        }

        public void StartAirSync()
        {
            if (SyncAssetMetricsEvent != null)
                SyncAssetMetricsEvent(AssetMetrics.Read(_phone));
            if (FileProgressCompleteEvent != null)
                FileProgressCompleteEvent("Complete", _type);
        }
    }
}
