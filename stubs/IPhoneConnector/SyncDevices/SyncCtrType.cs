// Stand-in for the phone library's kind of sync session.
namespace IPhoneConnector.SyncDevices
{
    public enum SyncCtrType
    {
        SyncControl,
        Sync_Asset,
        Restore
    }
}
