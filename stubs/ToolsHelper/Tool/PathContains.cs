// Stand-in for ToolsHelper.Tool.PathContains of the maker's ToolsHelper library (not available):
// folder names under the program's data folder.
namespace ToolsHelper.Tool
{
    public static class PathContains
    {
        public const string DeviceBackupFolderName = "DeviceBackup";
        public const string LoseFileFolderName = "LoseFiles";
    }
}
