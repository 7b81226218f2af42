// Stand-in for the media library's backup-service command of MobileBackup2.
namespace ImobiePodLib.Parsers.Backup
{
    public enum ExcuteEnum
    {
        EXCUTE_BACKUP,
        EXCUTE_RESTORE
    }
}
