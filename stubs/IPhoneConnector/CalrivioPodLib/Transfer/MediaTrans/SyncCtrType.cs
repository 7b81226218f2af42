// Stand-in for the media library's kind of photo transfer.
namespace CalrivioPodLib.Transfer.MediaTrans
{
    public enum SyncCtrType
    {
        SyncFromPC
    }
}
