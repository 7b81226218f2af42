// Stand-in for the older media library's sync session: reports what the device holds through the
// IPod's SyncAssetMetricsEvent.
using IPhoneConnector;

namespace ImobiePodLib.Transfer.MediaTrans
{
    public class AirSync
    {
        private readonly CalrivioPodLib.IPodBase _iPod;

        public AirSync(CalrivioPodLib.IPodBase iPod, SyncCtrType type)
        {
            _iPod = iPod;
        }

        public void StartAirSync()
        {
            _iPod.RaiseSyncAssetMetrics(AssetMetrics.Read(_iPod.FileSystem.Phone));
        }
    }
}
