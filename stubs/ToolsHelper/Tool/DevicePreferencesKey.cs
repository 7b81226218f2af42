// Stand-in for ToolsHelper.Tool.DevicePreferencesKey of the maker's ToolsHelper library (not
// available): keys of a device backup's Info.plist.
namespace ToolsHelper.Tool
{
    public static class DevicePreferencesKey
    {
        public const string BackupInfoTime = "Last Backup Date";
    }
}
