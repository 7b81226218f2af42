/*
 * Enumerations naming scan kinds, progress phases and record kinds, with explicit numbers fixing
 * each member's integer value.
 */
namespace PhoneCleanDaemon.Utilities
{
    public enum ScanType
    {
        Quick = 0,
        Deep = 1,
        ToolBox = 2,
        BackUp = 3,
        None = 4
    }
    public enum ProgressType
    {
        ScanProgress=0,
        CleanProgress=1
    }
    public enum RecordType
    {
        LastScan = 0,
        LastClean = 1,
        LastBackup = 2,
        UnKonw=3
    }

}
