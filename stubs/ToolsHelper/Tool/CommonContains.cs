// Stand-in for ToolsHelper.Tool.CommonContains of the maker's ToolsHelper library (not available):
// the folder names of the sync software's backups under %APPDATA%.
namespace ToolsHelper.Tool
{
    public static class CommonContains
    {
        public const string AppleComputerFolderName = "Apple Computer";
        public const string MobileSyncFolderName = "MobileSync";
        public const string BackupFolderName = "Backup";
    }
}
