// Stand-in for ToolsHelper.NameTransform.ProgramContains of the maker's ToolsHelper library (not
// available): the program names and the file names of its settings, as the daemon and the app share them.
namespace ToolsHelper.NameTransform
{
    public static class ProgramContains
    {
        public const string AppName = "PhoneClean";
        public const string AppTitle = "PhoneClean";
        public const string SilentCleanServer = "SilentCleanServer";
        public const string ConfigDireName = "calriVioConfig";
        public const string AppSettingConfigFileName = "AppSettingConfig.plist";
        public const string BackupConfigFileName = "BackupSettingConfig.plist";
        public const string RecordLastTimePlistFileName = "RecordLastTime.plist";
        public const string SilentCleanDeviceInfoPlistFileName = "SilentCleanDeviceInfo.plist";
        public const string WifiConfigFileName = "WifiConfig.ini";
        /// <summary>Separates the device id from the rest of a backup folder's name.</summary>
        public const string BackupUDIDTag = "-";
    }
}
