// Stand-in for the media library's kind of backup run of DeviceBackUp.
namespace CalrivioPodLib.Parsers.Backup
{
    public enum PipeType
    {
        PipeNormal,
        BackUp,
        Restore
    }
}
