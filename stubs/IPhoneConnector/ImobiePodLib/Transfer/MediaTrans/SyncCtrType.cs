// Stand-in for the older media library's kind of sync session of AirSync.
namespace ImobiePodLib.Transfer.MediaTrans
{
    public enum SyncCtrType
    {
        FileSystemOnly,
        AsContentAndStorageInfo
    }
}
